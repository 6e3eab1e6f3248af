// Stand-in for the InAudio audio library, an audio device: it prints what would sound.
using System;
using UnityEngine;

public class InAudioNode : UnityEngine.Object
{
	public InAudioNode(string name) { this.name = name; }
}

public class InMusicGroup : UnityEngine.Object
{
	public InMusicGroup(string name) { this.name = name; }
}

public static class InAudio
{
	/// <summary>
	/// The game object is ignored here; InAudio plays the sound on that game object.
	/// </summary>
	public static void Play(GameObject gameObject, InAudioNode audioNode)
	{
		Console.WriteLine("Sound: " + (audioNode == null ? "(none)" : audioNode.name));
	}

	public static class Music
	{
		public static void Play(InMusicGroup musicGroup) { Console.WriteLine("Music: play " + musicGroup.name); }
		public static void Pause(InMusicGroup musicGroup) { Console.WriteLine("Music: pause " + musicGroup.name); }
		public static void StopAll() { Console.WriteLine("Music: stop all"); }
	}
}
