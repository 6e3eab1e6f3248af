using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the host's part: loads the preloader, then runs typed commands, one status line after each.
/// </summary>
public static class Program
{
	public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "runner-game-save");

	public static void Main()
	{
		Host.DataPath = SaveFolder;
		Scenes.Register();
		Host.LoadScene("Preloader");
		Host.Run(0.5f);
		Console.WriteLine(Scenes.Status());

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words[0] == "quit") break;
			try
			{
				Run(words);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine("? " + e.Message);
				continue;
			}
			Console.WriteLine(Scenes.Status());
		}
	}

	/// <summary>
	/// What a finger does on the shop's character list: it takes hold, drags the list to x over a
	/// tenth of a second and lets go, leaving the list its speed; the drag events reach
	/// ScrollController as the scene's event trigger sends them.
	/// </summary>
	public static void Swipe(float x)
	{
		GameObject list = GameObject.Find("ScrollController");
		UnityEngine.UI.ScrollRect rect = list.GetComponent<UnityEngine.UI.ScrollRect>();
		list.SendMessage("OnDragInit");
		list.SendMessage("OnDragStart");
		float from = rect.horizontalNormalizedPosition;
		for (int i = 1; i <= 6; i++)
		{
			rect.horizontalNormalizedPosition = from + (x - from) * i / 6f;
			Host.Frame();
		}
		rect.velocity = new Vector2((from - x) * 600f, 0f);
		list.SendMessage("OnDragEnd");
		Host.Run(2f);
	}

	private static void Run(string[] words)
	{
		switch (words[0])
		{
			case "tap":
				int button = words.Length > 1 ? int.Parse(words[1]) : 0;
				Host.Press(button);
				Host.Frame();
				Host.Release(button);
				break;
			case "wait":
				Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "press":
				GameObject target = GameObject.Find(words[1]);
				if (target == null) throw new ArgumentException("no object " + words[1]);
				if (words.Length > 3) target.SendMessage(words[2], words[3]);
				else target.SendMessage(words[2]);
				Host.Frame();
				break;
			case "scroll":
				Swipe(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			default:
				throw new ArgumentException("commands: tap [button], wait SECONDS, press OBJECT METHOD [ARG], scroll X, quit");
		}
	}
}
