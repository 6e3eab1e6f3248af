/*
 * Drives the game's service features through UIManager messages and judges them by the console
 * output and saved prefs that World captures. The features are the leaderboard, Play service
 * sign-in, sharing, the reward video and the ad placements. EndRound is the shared step that ends
 * a round and leaves the revive screen, so one test can reach game over several times in a row.
 */
using System.IO;
using ELBELIA.AdsManagerSingleton;
using GooglePlayGames.OurUtils;
using Parse;
using SecPlayerPrefs;
using UnityEngine;
using Xunit;

public class ServicesTests : World
{
	public override void Dispose()
	{
		// PlatformUtils.Supported is static and one test turns it off, so it is set back before
		// the next test's world is built.
		PlatformUtils.Supported = true;
		base.Dispose();
	}

	/// <summary>
	/// Pass play as false when a round is already running; the input is held for one frame, 0.6 s
	/// are run, then the revive screen is exited.
	/// </summary>
	private static void EndRound(bool play = true)
	{
		if (play) Press("UIManager", "PlayButtonPressed");
		Host.Press(1);
		Host.Frame();
		Host.Release(1);
		Host.Run(0.6f);
		Press("ReviveController", "ExitButtonPressed");
	}

	[Fact]
	public void LeaderboardKeepsTheBestScoreAndShowsFromStartOrGameOverOnly()
	{
		StartGame();
		Assert.True(Toolbox.Instance.gameCenterManager.IsAuthenticated);
		Object.FindObjectOfType<GameManager>().enemyesEnabled = false;
		Press("UIManager", "PlayButtonPressed");
		ClearOutput();
		Press("UIManager", "LeadersButtonPressed");
		Assert.DoesNotContain("Leaderboard", Output);
		// At most 150 frames are run waiting for the first point, so a round that never scores
		// cannot hang the test.
		for (int i = 0; i < 150 && Object.FindObjectOfType<GameManager>().currentScore < 1; i++) Host.Frame();
		EndRound(play: false);
		EndRound();

		Press("UIManager", "LeadersButtonPressed");
		// The leaderboard still reads 1 after the second round, so a later round does not lower
		// the stored best.
		Assert.Contains("Leaderboard " + GPGSIds.leaderboard_best_score + ": 1", Output);
	}

	[Fact]
	public void WithoutThePlayServiceTheFirstStartTriesAndTheNextSkipsSignIn()
	{
		PlatformUtils.Supported = false;
		StartGame();
		Assert.True(SecurePlayerPrefs.HasKey("PlayServiceChecked"));
		Assert.Contains("GCM: Authenticated False Play Games services are not available", Output);

		ClearOutput();
		// The saved PlayServiceChecked key makes this start skip sign-in.
		Restart();
		Assert.Contains("GCM: Authenticated False GCM: No Play service", Output);
		Assert.False(Toolbox.Instance.gameCenterManager.IsAuthenticated);

		PlatformUtils.Supported = true;
		// Once the service is supported again, the key is removed and sign-in succeeds.
		Restart();
		Assert.False(SecurePlayerPrefs.HasKey("PlayServiceChecked"));
		Assert.True(Toolbox.Instance.gameCenterManager.IsAuthenticated);
	}

	[Fact]
	public void ShareWritesTheIconOnceAndSharesScoreTextAndAddress()
	{
		ParseServer.Clear();
		ParseServer.Config[Constants.kShareURLParseKeyAndroid] = "https://example.com/game";
		// keepServer stops StartGame from clearing the share address just put into the server
		// config.
		StartGame(keepServer: true);
		string icon = Path.Combine(Application.persistentDataPath, "icon.jpg");

		Press("UIManager", "ShareButtonPressed");
		Assert.Contains("UIM: Image file not found, writing new one", Output);
		byte[] jpeg = File.ReadAllBytes(icon);
		// FF D8 is the JPEG start-of-image marker.
		Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });
		Assert.Contains("Share: text \"" + string.Format(Constants.kShareStringDefaultValue, 0) + "\", image " + icon + ", url https://example.com/game", Output);

		ClearOutput();
		Press("UIManager", "ShareButtonPressed");
		// The second share reuses the icon file written the first time.
		Assert.DoesNotContain("writing new one", Output);
		Assert.Contains("Share: text", Output);
	}

	[Fact]
	public void VideoOnTheGameOverScreenPaysCoinsForVideoOnce()
	{
		StartGame();
		Press("UIManager", "ShowVideoADButtonPressed");
		// Outside game over, the video button pays nothing.
		Assert.Equal(0, Sp.TotalCoins);

		EndRound();
		Assert.True(Ui.earnButton.activeSelf);
		Assert.Equal("EARN " + Constants.kCoinsForVideoDefaultValue, Ui.earnForVideoPriceText.text);
		Press("UIManager", "ShowVideoADButtonPressed");
		Assert.Equal(Constants.kCoinsForVideoDefaultValue, Sp.TotalCoins);
		Assert.Equal(Sp.TotalCoins.ToString(), Ui.totalCoinsText.text);
		Assert.False(Ui.earnButton.activeSelf);
		Assert.Equal(2, Ui.uiAnimator.GetInteger("State"));
	}

	[Fact]
	public void AdsStartAtTheMenuAndGameOverPlacesOnlyWhereTheirConditionsHold()
	{
		StartGame();
		Assert.Contains("Ad: p_alert", Output);
		EndRound();
		// While popup ads are enabled, the game-over placement is not shown.
		Assert.DoesNotContain("Ad: p_game_over", Output);

		Sp.PopupAdsEnabled = false;
		ClearOutput();
		EndRound();
		Assert.Contains("Ad: p_game_over", Output);
		AdsManager.Instance.RemoveAd("p_game_over");
		ClearOutput();
		EndRound();
		// With p_game_over removed, the corner placement is shown instead.
		Assert.Contains("Ad: p_corner_game_over", Output);

		Host.Reset();
		ClearOutput();
		Scenes.Register();
		Host.LoadScene("Preloader");
		Host.Frame();
		AdsManager.Instance.RemoveAd("p_alert");
		Host.Run(0.5f);
		// Without p_alert, the startup placement shows.
		Assert.Contains("Ad: p_startup", Output);

		Host.Reset();
		ClearOutput();
		Host.LoadScene("Preloader");
		Host.Frame();
		AdsManager.Instance.RemoveAd("p_alert");
		AdsManager.Instance.RemoveAd("p_corner_main_menu");
		Host.Run(0.5f);
		// Removing p_corner_main_menu as well leaves no ad at all, p_startup included.
		Assert.DoesNotContain("Ad: ", Output);
	}
}
