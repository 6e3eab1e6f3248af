using UnityEngine;

/// <summary>
/// Every method logs only in development builds, so release builds print nothing. The colour
/// variants add no colour and all go through Log.
/// </summary>
public static class MyDebug
{
	public static void Log(string logString)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log(logString);
		}
	}
	/// <summary>
	/// Logs the red.
	/// </summary>
	/// <param name="logString">Log string.</param>
	public static void LogRed(string logString)
	{
		Log(logString);
	}
	/// <summary>
	/// Logs the blue.
	/// </summary>
	/// <param name="logString">Log string.</param>
	public static void LogBlue(string logString)
	{
		Log(logString);
	}
	/// <summary>
	/// Logs the green.
	/// </summary>
	/// <param name="logString">Log string.</param>
	public static void LogGreen(string logString)
	{
		Log(logString);
	}
	/// <summary>
	/// Logs the white.
	/// </summary>
	/// <param name="logString">Log string.</param>
	public static void LogWhite(string logString)
	{
		Log(logString);
	}
	/// <summary>
	/// Logs the gray.
	/// </summary>
	/// <param name="logString">Log string.</param>
	public static void LogGray(string logString)
	{
		Log(logString);
	}
}
