/*
 * Wraps Unity's Social API on top of Google Play Games: it registers itself in the Toolbox,
 * decides on Start whether Play services count as available, activates the Play Games platform and
 * signs in. The _serviceAvailable flag set by InitPlatform gates Authenticate, so InitPlatform has
 * to run first. ReportScore and ShowLeaderboard do nothing unless the local user is authenticated.
 * ReportScore turns a leaderboard name into its androidID through the serialized table.
 */
using UnityEngine;
using SecPlayerPrefs;
using System;
using GooglePlayGames;

public class GameCenterManager : MonoBehaviour
{
	[Serializable]
	public class Leaderboard
	{
		public string name;
		public string iosID;
		public string androidID;
	}
	
	[SerializeField]
	private Leaderboard[] _leaderboards;
	
	/// <summary>
	/// Written only by InitPlatform; until then it is false, so Authenticate fails straight away
	/// with a message.
	/// </summary>
	private bool _serviceAvailable;

	public bool IsAuthenticated { get { return Social.localUser.authenticated; } }
	/// <summary>
	/// Returns null rather than a name while nobody is signed in.
	/// </summary>
	public string Username { get { return IsAuthenticated ? Social.localUser.userName : null; } }

	private void Awake()
	{
		Singleton<Toolbox>.Instance.gameCenterManager = this;
	}

	private void Start()
	{
		InitPlatform();
		Authenticate((success, message) => MyDebug.Log("GCM: Authenticated " + success + " " + message));
	}
	
	public void InitPlatform()
	{
		MyDebug.Log("GCM: Init platform");

		bool playServiceAvailable = IsPlayServicesAvailable();
		
		if (!playServiceAvailable)
		{
			MyDebug.Log("GCM: Play service is NOT available");
			// The flag is persisted. The first run that finds services unavailable sets it and
			// still carries on as if they were available. A later run that finds it set gives up,
			// and a run where services are available deletes it, so the one-time retry is
			// restored.
			if (SecurePlayerPrefs.HasKey("PlayServiceChecked"))
			{
				// We don't need to check it second time
				_serviceAvailable = false;
				return;
			}
			else
			{
				// Check it second time, because at the first start, it may not be available
				SecurePlayerPrefs.SetBool("PlayServiceChecked", true);
				SecurePlayerPrefs.Save();
				_serviceAvailable = true;
			}
		}
		else
		{
			MyDebug.Log("GCM: Play service is available");
			_serviceAvailable = true;
			if (SecurePlayerPrefs.HasKey("PlayServiceChecked"))
			{
				SecurePlayerPrefs.DeleteKey("PlayServiceChecked");
			}
		}

		// Reached only on the paths that leave _serviceAvailable true; the early return skips
		// activation.
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();
	}

	public void Authenticate(Action<bool, string> OnAuthenticate)
	{
		if (_serviceAvailable)
		{
			Social.localUser.Authenticate(OnAuthenticate);
		}
		else
		{
			OnAuthenticate(false, "GCM: No Play service");
		}
	}
	
	public void ReportScore(string leaderboardName, long score)
	{
		if (IsAuthenticated)
		{
			string leaderboardID = null;
			
			// Linear search by name, taking the first match if names repeat; only androidID is
			// read. If no entry matches or its ID is empty, nothing is reported and nothing is
			// logged.
			for (int i = 0; i < _leaderboards.Length; i++)
			{
				if (_leaderboards[i].name == leaderboardName)
				{
					leaderboardID = _leaderboards[i].androidID;
					break;
				}
			}
			
			if (!string.IsNullOrEmpty(leaderboardID))
			{
				MyDebug.Log("GCM: Reporting to LB with ID: " + leaderboardID);
				Social.ReportScore (score, leaderboardID, (bool success) => {
					if (success)
					{
						MyDebug.LogGreen("GCM: Score reported to " + leaderboardName);
					}
					else
					{
						MyDebug.LogRed("GCM: Score NOT reported to " + leaderboardName);
					}
				});
			}
		}
	}

	public void ShowLeaderboard()
	{
		if (IsAuthenticated)
		{
			Social.ShowLeaderboardUI();
		}
	}

	public bool IsPlayServicesAvailable()
	{
		return GooglePlayGames.OurUtils.PlatformUtils.Supported;
	}
}
