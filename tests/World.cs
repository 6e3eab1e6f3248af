using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test begins with a fresh engine world, a fresh saved-data folder and, where it reads what
/// the game prints, its own capture of standard output.
/// </summary>
public abstract class World : IDisposable
{
	private readonly StringWriter _output = new StringWriter();
	private readonly TextWriter _stdout = Console.Out;
	private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected World()
	{
		Host.DataPath = _dataPath;
		Host.SetScreen(1080, 1920);
		Host.Reset();
		Console.SetOut(_output);
	}

	/// <summary>
	/// A new object with a T on it, its fields set before it wakes, as a scene sets them.
	/// </summary>
	protected static T Make<T>(Action<T> set = null, bool ui = false) where T : Component
	{
		T c = null;
		Host.Build(() =>
		{
			GameObject go = ui ? new GameObject(typeof(T).Name, typeof(RectTransform)) : new GameObject(typeof(T).Name);
			c = go.AddComponent<T>();
			if (set != null) set(c);
		});
		return c;
	}

	protected static Camera MainCamera()
	{
		Camera cam = Make<Camera>(c => c.tag = "MainCamera");
		cam.transform.position = new Vector3(0f, 0f, -10f);
		return cam;
	}

	/// <summary>
	/// A test script that records the messages it gets.
	/// </summary>
	protected class Recorder : MonoBehaviour
	{
		public readonly System.Collections.Generic.List<string> got = new System.Collections.Generic.List<string>();
		void First() { got.Add("First"); }
		void Second() { got.Add("Second"); }
	}

	/// <summary>
	/// Starts the game as the example does: the preloader, then the game scene, on a server that
	/// knows nobody yet unless keepServer.
	/// </summary>
	protected static void StartGame(bool keepServer = false)
	{
		if (!keepServer) Parse.ParseServer.Clear();
		Scenes.Register();
		Host.LoadScene("Preloader");
		Host.Run(0.5f);
	}

	/// <summary>
	/// Closes the game and starts it again, with the saved data and the server kept.
	/// </summary>
	protected static void Restart()
	{
		Host.Reset();
		StartGame(true);
	}

	protected static StatePersister Sp { get { return Toolbox.Instance.statePersister; } }
	protected static UIManager Ui { get { return Object.FindObjectOfType<UIManager>(); } }

	protected static void Press(string obj, string method, object arg = null)
	{
		if (arg == null) GameObject.Find(obj).SendMessage(method);
		else GameObject.Find(obj).SendMessage(method, arg);
		Host.Frame();
	}

	protected string Output { get { return _output.ToString(); } }

	protected void ClearOutput() { _output.GetStringBuilder().Clear(); }

	public virtual void Dispose()
	{
		Console.SetOut(_stdout);
		if (Directory.Exists(_dataPath)) Directory.Delete(_dataPath, true);
	}
}
