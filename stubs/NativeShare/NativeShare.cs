// Stand-in for the NativeShare plug-in, the system's share sheet: it prints what it would share.
using System;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
	public void Share(string body, string filePath, string url, string subject)
	{
		Console.WriteLine("Share: text \"" + body + "\", image " + filePath + ", url " + url);
	}
}
