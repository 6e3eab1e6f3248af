// Stand-in for Google Play Games, a sign-in service: once activated it is Social's platform, signs
// the local player in, keeps each leaderboard's best score and prints the board when shown.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		// The service's boards outlive the game; who is signed in does not.
		private static readonly Dictionary<string, long> _boards = new Dictionary<string, long>();
		private bool _signedIn;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Activate()
		{
			PlayGamesPlatform platform = new PlayGamesPlatform();
			Social.Active = platform;
			return platform;
		}

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return _signedIn; } }
		public string userName { get { return _signedIn ? "Player" : string.Empty; } }

		public void Authenticate(Action<bool, string> callback)
		{
			_signedIn = OurUtils.PlatformUtils.Supported;
			callback(_signedIn, _signedIn ? string.Empty : "Play Games services are not available");
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (!_boards.TryGetValue(board, out best) || score > best) _boards[board] = score;
			callback(true);
		}

		public void ShowLeaderboardUI()
		{
			foreach (KeyValuePair<string, long> b in _boards)
				Console.WriteLine("Leaderboard " + b.Key + ": " + b.Value);
		}
	}
}

namespace GooglePlayGames.OurUtils
{
	public static class PlatformUtils
	{
		// Whether the Play services are on this device; the host can say they are not.
		public static bool Supported { get; set; } = true;
	}
}
