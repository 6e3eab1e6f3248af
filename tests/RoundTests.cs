/*
 * Plays whole rounds of the started game. PlayRound seeds Unity's random generator so that spawns
 * repeat, sets whether sharks spawn and presses Play. The tests then step frames, press mouse
 * buttons or UI callbacks, and check the runner, coins, sharks, revive screen and powerups.
 * RunUntil fails when its condition is still false after the time budget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SecPlayerPrefs;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RoundTests : World
{
	private static GameManager Gm { get { return Object.FindObjectOfType<GameManager>(); } }
	private static CharController Runner { get { return Gm.charController; } }
	private static PowerupsManager Pm { get { return Toolbox.Instance.powerupsManager; } }

	private static void PlayRound(bool sharks = false)
	{
		StartGame();
		UnityEngine.Random.InitState(7);
		Gm.enemyesEnabled = sharks;
		Press("UIManager", "PlayButtonPressed");
	}

	private static void RunUntil(Func<bool> condition, float seconds = 20f)
	{
		for (float t = 0f; t < seconds && !condition(); t += Host.FrameTime)
			Host.Frame();
		Assert.True(condition());
	}

	/// <summary>
	/// Presses mouse button 1 for one frame, then runs 0.6 s; in these tests that ends the running
	/// round, as the GameDead checks after it show.
	/// </summary>
	private static void HoldRightButton()
	{
		Host.Press(1);
		Host.Frame();
		Host.Release(1);
		Host.Run(0.6f);
	}

	private static int Count(string text, string part) { return text.Split(new[] { part }, StringSplitOptions.None).Length - 1; }

	[Fact]
	public void RoundStartRunsUpWithCoinsDoubledByFlagOrPowerup()
	{
		PlayRound();
		Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);
		Assert.Equal("0", Ui.currentScoreHUDText.text);
		Assert.Equal(Constants.CharAction.RunUp, Runner.currentCharAction);
		float y = Runner.transform.position.y;
		Host.Run(0.5f);
		Assert.True(Runner.transform.position.y > y);
		Assert.False(Gm.coinUpController.doubleCoin);

		HoldRightButton();
		Press("ReviveController", "RestartButtonPressed");
		Assert.False(Gm.coinDownController.doubleCoin);

		HoldRightButton();
		// Toggling powerup 1 before a restart turns double coins on and sets the Double animator
		// bool. Pressing it again turns the powerup off, yet the saved DoubleCoinsEnabled flag
		// alone still doubles.
		Press("PowerButton1", "CheckboxPressed");
		Press("ReviveController", "RestartButtonPressed");
		Assert.True(Gm.coinUpController.doubleCoin);
		Assert.True(Gm.coinUpController.GetComponent<Animator>().GetBool("Double"));

		HoldRightButton();
		Press("PowerButton1", "CheckboxPressed");
		SecurePlayerPrefs.SetBool("DoubleCoinsEnabled", true);
		Press("ReviveController", "RestartButtonPressed");
		Assert.False(Pm.activePowerups[1]);
		Assert.True(Gm.coinDownController.doubleCoin);
	}

	[Fact]
	public void TapFlipsExceptOverACoinAndGatesBounceOncePerEntry()
	{
		PlayRound();
		Host.Run(0.2f);
		// A tap with mouse button 0 flips the runner to run down; a second tap at y = -3 leaves
		// the direction at -1.
		Host.Press(0);
		Host.Frame();
		Host.Release(0);
		Assert.Equal(-1, Runner.movingDirection);
		Assert.Equal(Constants.CharAction.RunDown, Runner.currentCharAction);

		Runner.transform.position = new Vector3(0f, -3.0f, 0f);
		Host.Press(0);
		Host.Frame();
		Host.Release(0);
		Assert.Equal(-1, Runner.movingDirection);

		// Reaching the gate turns the runner back up with exactly one bounce sound, and another
		// 0.5 s adds none.
		ClearOutput();
		RunUntil(() => Runner.movingDirection == 1, 2f);
		Assert.Equal(1, Count(Output, "Sound: bounce"));
		Host.Run(0.5f);
		Assert.Equal(1, Count(Output, "Sound: bounce"));
		Assert.Equal(1, Runner.movingDirection);
	}

	[Fact]
	public void CatchesShowTheOtherCoinAndCountOneTwoOrFour()
	{
		PlayRound();
		RunUntil(() => Gm.currentScore == 1);
		// The first catch sets Catch on the up coin and Up on the other coin, shows 1 everywhere,
		// and pulses the HUD score above scale 1.
		Assert.True(Gm.coinUpController.GetComponent<Animator>().GetBool("Catch"));
		Assert.True(Gm.coinDownController.GetComponent<Animator>().GetBool("Up"));
		Assert.Equal("1", Ui.currentScoreHUDText.text);
		Assert.Equal("1", Ui.totalScoreHUDText.text);
		Assert.Equal(1, Sp.TotalCoins);
		Host.Run(0.1f);
		Assert.True(Ui.currentScoreHUDText.transform.localScale.x > 1f);

		// Value per catch: powerup 1 alone takes the score from 1 to 3, so 2 each. The powerup
		// plus the saved flag takes it from 3 to 7, so 4. The flag alone takes it from 7 to 9, 2
		// again.
		Pm.activePowerups[1] = true;
		RunUntil(() => Gm.currentScore == 3);
		SecurePlayerPrefs.SetBool("DoubleCoinsEnabled", true);
		RunUntil(() => Gm.currentScore > 3);
		Assert.Equal(7, Gm.currentScore);
		Pm.activePowerups[1] = false;
		RunUntil(() => Gm.currentScore > 7);
		Assert.Equal(9, Gm.currentScore);
		Assert.Equal(9, Sp.TotalCoins);
		Assert.Equal("9", Ui.totalScoreHUDText.text);
	}

	[Fact]
	public void SharksTakeOnlyFreeLanesCrossAndFreeThemAsTheSpawnIntervalSteps()
	{
		StartGame();
		// Seed 3, short spawn times and a disabled runner collider keep sharks coming for the
		// whole 6 s without ending the round. The private _currentSpawnTime is read by reflection
		// each frame.
		UnityEngine.Random.InitState(3);
		GameManager gm = Gm;
		gm.minSpawnTime = 0.05f;
		gm.maxSpawnTime = 0.1f;
		gm.spawnTimeChangePhase = 2f;
		gm.minSpeedTime = 0.8f;
		gm.maxSpeedTime = 1.6f;
		Runner.GetComponent<BoxCollider2D>().enabled = false;
		Press("UIManager", "PlayButtonPressed");
		FieldInfo interval = typeof(GameManager).GetField("_currentSpawnTime", BindingFlags.Instance | BindingFlags.NonPublic);

		HashSet<EnemyController> seen = new HashSet<EnemyController>();
		List<float> intervals = new List<float>();
		int most = 0;
		for (int frame = 0; frame < 6 * 60; frame++)
		{
			Host.Frame();
			// Each frame, no two sharks share a lane, and each shark's y is the bottom spawn point
			// plus 0.5 per lane.
			EnemyController[] sharks = GameObject.FindGameObjectsWithTag("Shark").Select(g => g.GetComponent<EnemyController>()).ToArray();
			Assert.Equal(sharks.Length, sharks.Select(s => s.lane).Distinct().Count());
			Assert.All(sharks, s => Assert.Equal(gm.downRightSpawnPoint.position.y + s.lane * 0.5f, s.transform.position.y, 3));
			most = Math.Max(most, sharks.Length);
			seen.UnionWith(sharks);
			intervals.Add((float)interval.GetValue(gm));
		}

		// Lanes fill up to numberOfLanes at once, and more sharks than lanes are seen, so lanes
		// are freed. The first shark is destroyed by the end; from and to x of opposite sign show
		// it crossed. The interval drops under 0.06 and ends above its minimum.
		Assert.Equal(gm.numberOfLanes, most);
		Assert.True(seen.Count > gm.numberOfLanes);
		EnemyController first = seen.First();
		Assert.True(first == null);
		Assert.Equal(-Math.Sign(first.fromPoint.x), Math.Sign(first.toPoint.x));
		Assert.True(intervals.Min() < 0.06f && intervals.Max() >= 0.1f);
		Assert.True(intervals.Count(v => v < 0.06f) > 0 && intervals.Last() > intervals.Min());
	}

	[Fact]
	public void SharkContactShowsBangAndReviveScreen()
	{
		PlayRound(sharks: true);
		// With sharks on, the round must end by contact within 30 s, showing the Bang clone and
		// the splish sound. After 0.6 s the UI is in state 3 and every shark's collider is off.
		RunUntil(() => Sp.gameState == Constants.GameState.GameDead, 30f);
		Assert.NotNull(GameObject.Find("Bang(Clone)"));
		Assert.Contains("Sound: splish", Output);
		Host.Run(0.6f);
		Assert.Equal(3, Ui.uiAnimator.GetInteger("State"));
		Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("Shark"), s => s.GetComponent<Collider2D>().enabled);
	}

	[Fact]
	public void ReviveCountsDownDoublesCostPaysOrOpensStoreAndEndsAfterLastTry()
	{
		PlayRound();
		ReviveController rc = Ui.reviveController;
		RunUntil(() => Gm.currentScore == 1);
		// Sixty coins cover the first 50-coin revive and leave 10. The round resumes between 0.6
		// and 0.75 s later, with the score of 1 kept.
		Sp.TotalCoins = 60;
		Pm.activePowerups[0] = true;

		HoldRightButton();
		Assert.Equal(Constants.GameState.GameDead, Sp.gameState);
		Assert.Equal("3", rc.reviveNumberText.text);
		Assert.Equal("50", rc.payCoinsCostText.text);
		Press("ReviveController", "PayCoinsButtonPressed");
		Assert.Equal(10, Sp.TotalCoins);
		Host.Run(0.6f);
		Assert.Equal(Constants.GameState.GameDead, Sp.gameState);
		Host.Run(0.15f);
		Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);
		Assert.Equal("1", Ui.currentScoreHUDText.text);

		// The second death doubles the cost to 100. With only 10 coins, paying opens the store
		// instead, and the runner stays dead until an ad revive.
		HoldRightButton();
		Assert.Equal("2", rc.reviveNumberText.text);
		Assert.Equal("100", rc.payCoinsCostText.text);
		Press("ReviveController", "PayCoinsButtonPressed");
		Assert.True(Ui.IAPCanvas.activeSelf);
		Assert.Equal(Constants.GameState.GameDead, Sp.gameState);
		Press("ReviveController", "ShowADButtonPressed");
		Host.Run(0.8f);
		Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);

		HoldRightButton();
		Assert.Equal("1", rc.reviveNumberText.text);
		Press("ReviveController", "ShowADButtonPressed");
		Host.Run(0.8f);
		// After the last try the game-over caption replaces the pay button. The UI stays in state
		// 3 for timeToWaitAtGameOver, then switches to 2 with score and best of 1 and powerup 0
		// cleared.
		HoldRightButton();
		Assert.True(rc.gameoverCaption.activeSelf);
		Assert.False(rc.payCoinsButton.gameObject.activeSelf);
		Host.Run(rc.timeToWaitAtGameOver - 0.2f);
		Assert.Equal(3, Ui.uiAnimator.GetInteger("State"));
		Host.Run(0.3f);
		Assert.Equal(2, Ui.uiAnimator.GetInteger("State"));
		Assert.Equal("1", Ui.endGameNodeScoreText.text);
		Assert.Equal("1", Ui.endGameNodeBestScoreText.text);
		Assert.False(Pm.activePowerups[0]);
		Host.Run(0.6f);
		Assert.True(Ui.newBest.activeSelf);
	}

	[Fact]
	public void RestartStartsAtOnceExitEndsAndASecondPressIsIgnored()
	{
		PlayRound();
		HoldRightButton();
		Press("ReviveController", "RestartButtonPressed");
		Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);
		Assert.Equal("0", Ui.currentScoreHUDText.text);

		HoldRightButton();
		ReviveController rc = Ui.reviveController;
		rc.ExitButtonPressed();
		rc.RestartButtonPressed();
		Assert.Equal(2, Ui.uiAnimator.GetInteger("State"));
		Assert.Equal(Constants.GameState.GameDead, Sp.gameState);
	}

	[Fact]
	public void ShieldAbsorbsOneSharkAndShockwaveKnocksSharksDownWhileRunning()
	{
		StartGame();
		Press("PowerButton0", "CheckboxPressed");
		Press("PowerButton2", "CheckboxPressed");
		Gm.enemyesEnabled = false;
		Press("UIManager", "PlayButtonPressed");
		Assert.True(Runner.shield.activeSelf);
		Assert.True(Ui.sonarIndicator.activeSelf);
		Assert.True(Ui.powerupIcons[0].activeSelf);

		// The shark prefab is placed by hand 0.3 above the runner and given the manager and spawn
		// points. On the next frame the shield absorbs it: the round goes on, the shield, powerup
		// 0 and its icon go off, the runner turns down, and the shark falls with its collider off.
		GameObject shark = Object.Instantiate(Gm.truckPrefabs[0]);
		EnemyController ec = shark.GetComponent<EnemyController>();
		ec.gm = Gm;
		ec.upLeftSpawnPoint = Gm.upLeftSpawnPoint;
		ec.upRightSpawnPoint = Gm.upRightSpawnPoint;
		ec.downLeftSpawnPoint = Gm.downLeftSpawnPoint;
		ec.downRightSpawnPoint = Gm.downRightSpawnPoint;
		shark.transform.position = Runner.transform.position + new Vector3(0f, 0.3f, 0f);
		Host.Frame();
		Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);
		Assert.False(Runner.shield.activeSelf);
		Assert.False(Pm.activePowerups[0]);
		Assert.False(Ui.powerupIcons[0].activeSelf);
		Assert.Equal(-1, Runner.movingDirection);
		Assert.True(shark.GetComponent<Animator>().GetBool("Fall"));
		Assert.False(shark.GetComponent<Collider2D>().enabled);
		Assert.True(Gm.cameraAnimator.GetBool("KillVibrate"));

		Gm.enemyesEnabled = true;
		Runner.GetComponent<BoxCollider2D>().enabled = false;
		// With the runner untouchable, sharks spawn for 4 s and some are still active; within 1.1
		// s more, the shockwave knocks every one of them down.
		Host.Run(4f);
		int fallen = GameObject.FindGameObjectsWithTag("Shark").Count(s => !s.GetComponent<Collider2D>().enabled);
		Assert.Contains(GameObject.FindGameObjectsWithTag("Shark"), s => s.GetComponent<Collider2D>().enabled);
		Host.Run(1.1f);
		Assert.Contains("Sound: shockwave", Output);
		Assert.All(GameObject.FindGameObjectsWithTag("Shark"), s => Assert.False(s.GetComponent<Collider2D>().enabled));
		Assert.True(GameObject.FindGameObjectsWithTag("Shark").Length > fallen);

		Gm.NeedToSonar();
		HoldRightButton();
		ClearOutput();
		Gm.NeedToSonar();
		Assert.DoesNotContain("Sound: shockwave", Output);
		Assert.False(Ui.sonarIndicator.activeSelf);
	}

	[Fact]
	public void ReplayingRunnerFlipsAtEachRecordedTapTimeWhileRunning()
	{
		StartGame();
		Gm.enemyesEnabled = false;
		CharController live = Runner;
		ReplayingCharController replay = null;
		// Scenes.Set fills the private _anim and _spr fields. Two taps share 0.45 s, and a third
		// comes at 0.95 s.
		Host.Build(() =>
		{
			GameObject go = new GameObject("Replay") { tag = "ReplayPlayer" };
			replay = go.AddComponent<ReplayingCharController>();
			replay.shadow = new GameObject("Shadow");
			replay.bubbles = new GameObject("Bubbles").AddComponent<ParticleSystem>();
			replay.shield = new GameObject("Shield");
			replay.startPosition = live.startPosition;
			Scenes.Set(replay, "_anim", go.GetComponent<Animator>());
			Scenes.Set(replay, "_spr", go.AddComponent<SpriteRenderer>());
			replay.userTapsTime = new List<float> { 0.45f, 0.45f, 0.95f };
		});
		replay.transform.position = new Vector3(2f, 0f, 0f);
		// Before StartTouchCount and Play, a whole second consumes no taps.
		Host.Run(1f);
		Assert.Equal(1, replay.movingDirection);
		Assert.Equal(3, replay.userTapsTime.Count);

		replay.StartTouchCount();
		Press("UIManager", "PlayButtonPressed");
		Host.Run(0.4f);
		Assert.Equal(1, replay.movingDirection);
		// Both 0.45 s taps are consumed in one step and their flips cancel, leaving direction 1
		// and one tap. The 0.95 s tap then flips the direction to -1, and x never changes.
		RunUntil(() => replay.userTapsTime.Count < 3, 0.1f);
		Assert.Equal(1, replay.movingDirection);
		Assert.Single(replay.userTapsTime);
		Host.Run(0.55f);
		Assert.Equal(-1, replay.movingDirection);
		Assert.Empty(replay.userTapsTime);
		Assert.Equal(2f, replay.transform.position.x);
	}
}
