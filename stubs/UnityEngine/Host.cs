// Host controls of the engine stand-in: what the Unity player and its scene files do for a game,
// in as few members as will do. Not part of Unity's API.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 1f / 60f;

		// The code that builds a scene's objects; they wake after it has set all their fields.
		public static void RegisterScene(string name, Action build) { World.scenes[name] = build; }
		public static void LoadScene(string name) { World.LoadScene(name); }
		public static void Build(Action build) { World.Build(build); }

		// A template for Instantiate: it and its children never run themselves.
		public static GameObject Prefab(string name, params Type[] components)
		{
			GameObject go = null;
			World.Build(() =>
			{
				go = new GameObject(name);
				go.prefab = true;
				foreach (Type t in components) go.AddComponent(t);
			});
			return go;
		}

		public static void Frame() { World.Frame(FrameTime); }

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
				Frame();
		}

		public static void Press(int button)
		{
			Input.held.Add(button);
			Input.pressed.Add(button);
		}

		public static void Release(int button) { Input.held.Remove(button); }

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static string DataPath { set { Application.persistentDataPath = value; PlayerPrefs.Reload(); } }
		public static bool DebugBuild { set { Debug.isDebugBuild = value; } }
		public static void AddResource(string path, Object asset) { Resources.assets[path] = asset; }
		public static IReadOnlyList<string> Labels { get { return GUI.labels; } }

		// A fresh world, as at a new start: every object gone, time and input reset, and PlayerPrefs
		// read again from the file.
		public static void Reset()
		{
			World.Clear();
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.frameCount = 0;
			Input.held.Clear();
			Input.pressed.Clear();
			Input.EndFrame();
			GUI.labels.Clear();
			PlayerPrefs.Reload();
			Debug.isDebugBuild = true;
			Social.Active = new SocialPlatforms.NoPlatform();
		}
	}
}
