// Stand-in for the Unity engine's runtime services: Time, Input, Screen, Application, SystemInfo,
// Debug, JsonUtility, Resources, PlayerPrefs (kept in a file), scene loading, UnityEvent, WWW and
// GUI.Label.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		/// <summary>
		/// This returns game time, which moves only as frames advance, whereas Unity measures real
		/// elapsed time.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		internal static readonly HashSet<int> held = new HashSet<int>();
		internal static readonly HashSet<int> pressed = new HashSet<int>();
		private static readonly HashSet<int> _down = new HashSet<int>();

		public static bool multiTouchEnabled { get; set; }
		public static bool GetMouseButton(int button) { return held.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return _down.Contains(button); }

		internal static void BeginFrame()
		{
			_down.UnionWith(pressed);
			pressed.Clear();
		}

		internal static void EndFrame() { _down.Clear(); }
	}

	public static class Screen
	{
		/// <summary>
		/// This is a fixed portrait size, whereas Unity reports the actual screen or window.
		/// </summary>
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		/// <summary>
		/// These are fixed values, whereas Unity reads them from the player and its build settings;
		/// OpenURL only prints the address.
		/// </summary>
		public static bool isShowingSplashScreen { get { return false; } }
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com.example.game"; } }
		public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "game-data");
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		/// <summary>
		/// Every device gets the same fixed text here, unlike Unity.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "stand-in-device-id"; } }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; internal set; } = true;
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		/// <summary>
		/// Nothing is drawn here.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	public static class JsonUtility
	{
		// Fills the public fields of a new T from a JSON object's members of the same names.
		public static T FromJson<T>(string json)
		{
			// Only public fields are filled, each through Convert.ChangeType from the member's
			// text, so a nested object or array field throws here, where Unity fills it; Unity
			// also fills private fields marked SerializeField.
			object result = Activator.CreateInstance(typeof(T));
			using (JsonDocument doc = JsonDocument.Parse(json))
				foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					JsonElement e;
					if (!doc.RootElement.TryGetProperty(f.Name, out e)) continue;
					object value = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
					f.SetValue(result, Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
				}
			return (T)result;
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			Object asset;
			return assets.TryGetValue(path, out asset) ? asset as T : null;
		}
	}

	// Values live in memory and go to a file in the persistent data folder on Save; the file is read
	// at the first use after a start.
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> _values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		private static Dictionary<string, string> Values
		{
			get
			{
				if (_values == null)
					_values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				return _values;
			}
		}

		internal static void Reload() { _values = null; }

		private static string Get(string key, string kind)
		{
			string v;
			return Values.TryGetValue(key, out v) && v.StartsWith(kind) ? v.Substring(2) : null;
		}

		public static void SetString(string key, string value) { Values[key] = "s:" + value; }
		public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }
		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, "i:");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, "f:");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }

		/// <summary>
		/// Unity also writes the values when the application quits, but here only a call to Save
		/// writes them.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool allowSceneActivation { get; set; } = true;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
	}

	public sealed class WWW
	{
		private readonly Task<string> _request;

		// Posts through HttpClient; isDone turns true when the answer or a failure is back.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
			foreach (KeyValuePair<string, string> h in headers)
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			_request = Send(message);
		}

		private static async Task<string> Send(HttpRequestMessage message)
		{
			using (HttpClient client = new HttpClient())
				return await (await client.SendAsync(message)).Content.ReadAsStringAsync();
		}

		public bool isDone { get { return _request.IsCompleted; } }
		public string text { get { return _request.IsCompletedSuccessfully ? _request.Result : string.Empty; } }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState { public Color textColor; }

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		// What OnGUI drew in the last frame, for the host to read.
		internal static readonly List<string> labels = new List<string>();
		/// <summary>
		/// The rectangle and style are ignored and nothing is drawn, unlike Unity.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static string active;
		private static AsyncOperation _loading;

		public static void LoadScene(string sceneName) { World.pendingScene = sceneName; }

		// Loaded at once and held at 0.9 until allowSceneActivation; then it activates at the end
		// of that frame.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation { progress = 0.9f };
			_loading = op;
			Action check = null;
			check = () =>
			{
				if (_loading != op || !op.allowSceneActivation) return;
				World.AfterUpdate -= check;
				op.progress = 1f;
				op.isDone = true;
				World.pendingScene = sceneName;
			};
			World.AfterUpdate += check;
			return op;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		private UnityAction _calls;
		public void AddListener(UnityAction call) { _calls += call; }
		public void RemoveListener(UnityAction call) { _calls -= call; }
		public void Invoke() { if (_calls != null) _calls(); }
	}

	public class UnityEvent<T0>
	{
		private UnityAction<T0> _calls;
		public void AddListener(UnityAction<T0> call) { _calls += call; }
		public void RemoveListener(UnityAction<T0> call) { _calls -= call; }
		public void Invoke(T0 arg0) { if (_calls != null) _calls(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	// The scripts import this namespace without using a type from it.
	public class EventSystem : MonoBehaviour { }
}
