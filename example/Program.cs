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
			default:
				throw new ArgumentException("commands: tap [button], wait SECONDS, press OBJECT METHOD [ARG], scroll X, quit");
		}
	}
}
