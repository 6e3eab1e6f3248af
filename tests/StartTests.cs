/*
 * Checks the game right after start, then three start-screen features: the settings toggles, the
 * power-up menu and the logo sound. Each test starts the game through StartGame, sends UI messages
 * with Press, and reads state from the StatePersister, the UIManager and the console output.
 * Restart shows what survives a fresh start.
 */
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class StartTests : World
{
	[Fact]
	public void StartReachesTheStartScreenWithEverythingSetGoing()
	{
		StartGame();

		Assert.Equal(Constants.GameState.GameStartScreen, Sp.gameState);
		CharController runner = Object.FindObjectOfType<CharController>();
		Assert.Equal(Sp.CurrentCharIndex, runner.GetComponent<Animator>().GetInteger("CharNumber"));
		// The background tint is one of the wave colours.
		Assert.Contains(Ui.bgController.tiledSprite.color, Sp.waveColors);
		Assert.Contains("Music: play MainTheme", Output);
		Assert.True(Toolbox.Instance.inAppManager.InfoRecieved);
		Assert.True(Toolbox.Instance.parseManager.LoggedAsAnon);
		// The anonymous login names the user after the device identifier.
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, ParseUser.CurrentUser.Username);
		Assert.All(Ui.powerButtons, b => Assert.Equal("3", b.kolvoText.text));
		// Scenes.Status folds the main state into one line; a fresh start has no score, coins or
		// opened characters, and Postman is the current character.
		Assert.Equal("state=GameStartScreen ui=0 shop=False score=0 coins=0 best=0 char=Postman open=[]", Scenes.Status());
	}

	[Fact]
	public void SettingsTogglesAreSavedAndFollowedByIconsAndMusic()
	{
		StartGame();
		Press("UIManager", "SettingsButtonPressed");
		Assert.True(Ui.settingsCanvas.activeSelf);

		Press("UIManager", "SoundButtonPressed");
		Press("UIManager", "MusicButtonPressed");
		Assert.False(Sp.SoundEnabled);
		Assert.False(Sp.MusicEnabled);
		Assert.Equal(Ui.soundDisabledIcon, Ui.soundSettingsIcon.sprite);
		Assert.Equal(Ui.musicDisabledIcon, Ui.musicSettingsIcon.sprite);
		Assert.Contains("Music: stop all", Output);
		Press("UIManager", "SettingsButtonPressed");
		Assert.False(Ui.settingsCanvas.activeSelf);

		// Restart keeps the saved toggles, so both stay off and the music icon stays disabled.
		Restart();
		ClearOutput();
		Assert.False(Sp.SoundEnabled);
		Assert.False(Sp.MusicEnabled);
		Assert.Equal(Ui.musicDisabledIcon, Ui.musicSettingsIcon.sprite);
		Press("UIManager", "MusicButtonPressed");
		Assert.Contains("Music: play MainTheme", Output);
		Assert.Equal(Ui.musicEnabledIcon, Ui.musicSettingsIcon.sprite);

		// A ShopUIManager wired to the same icons toggles the same saved flags: sound goes from
		// off to on and music from on to off. Only the two icons those flips reach are assigned.
		ShopUIManager shop = Object.FindObjectOfType<UIManager>().gameObject.AddComponent<ShopUIManager>();
		shop.soundSettingsIcon = Ui.soundSettingsIcon;
		shop.musicSettingsIcon = Ui.musicSettingsIcon;
		shop.soundEnabledIcon = Ui.soundEnabledIcon;
		shop.musicDisabledIcon = Ui.musicDisabledIcon;
		shop.SoundButtonPressed();
		shop.MusicButtonPressed();
		Assert.True(Sp.SoundEnabled);
		Assert.False(Sp.MusicEnabled);
		Assert.Equal(Ui.soundEnabledIcon, Ui.soundSettingsIcon.sprite);
		Assert.Equal(Ui.musicDisabledIcon, Ui.musicSettingsIcon.sprite);
	}

	[Fact]
	public void PowerUpMenuSpendsBringsBackRefillsAndKeepsChecks()
	{
		StartGame();
		PowerupsManager pm = Toolbox.Instance.powerupsManager;
		// The first power's refill wait is cut to 5 s, so the timer reads 00:05.
		pm.secondsToNextPower[0] = 5f;
		PowerButtonController shield = Ui.powerButtons[0];

		Press("PowerButton0", "CheckboxPressed");
		Press("UIManager", "PlayButtonPressed");
		Assert.True(pm.activePowerups[0]);
		Assert.False(pm.activePowerups[1]);
		// Playing with the shield checked makes it active and takes one of its 3 charges.
		Assert.Equal("2", shield.kolvoText.text);
		Assert.True(shield.timerBG.activeSelf);
		Assert.Equal("00:05", shield.timerText.text);

		Press("UIManager", "PowerButton0Pressed");
		Assert.True(Ui.powerDescCanvas.activeSelf);
		Assert.False(Ui.powerDescCanvas.GetComponent<Animator>().GetBool("Full"));
		Assert.Equal("SHIELD", Ui.powerDescCanvas.GetComponent<PowerDescController>().powerName.text);
		Press("UIManager", "RefillButtonPressed");
		Assert.False(Ui.powerDescCanvas.activeSelf);
		// With no coins, refill opens the coin store instead.
		Assert.True(Ui.IAPCanvas.activeSelf);

		Restart();
		pm = Toolbox.Instance.powerupsManager;
		// The short wait is set again on the manager found after Restart.
		pm.secondsToNextPower[0] = 5f;
		Assert.Equal("2", Ui.powerButtons[0].kolvoText.text);
		// 6.5 s passes the 5 s wait, so one charge comes back, taking the count from 2 to 3 and
		// hiding the timer.
		Host.Run(6.5f);
		Assert.Equal("3", Ui.powerButtons[0].kolvoText.text);
		Assert.False(Ui.powerButtons[0].timerBG.activeSelf);

		Press("PowerButton0", "CheckboxPressed");
		Press("UIManager", "PlayButtonPressed");
		Assert.Equal("2", Ui.powerButtons[0].kolvoText.text);
		Sp.TotalCoins = 60;
		Press("UIManager", "PowerButton0Pressed");
		Press("UIManager", "RefillButtonPressed");
		// The refill costs 50 coins here: 60 falls to 10 and the count returns to 3.
		Assert.Equal(10, Sp.TotalCoins);
		Assert.Equal("3", Ui.powerButtons[0].kolvoText.text);
		Assert.True(Ui.powerDescCanvas.GetComponent<Animator>().GetBool("Full"));

		Host.LoadScene("Game");
		Host.Frame();
		// Reloading the game scene keeps the first power checked and the second unchecked.
		Assert.True(Ui.powerButtons[0].ButtonChecked);
		Assert.False(Ui.powerButtons[1].ButtonChecked);
	}

	[Fact]
	public void PlaySoundPlaysTheLogoSoundOnlyWhileSoundIsOn()
	{
		StartGame();
		ClearOutput();
		Press("Logo", "PlaySoundNow");
		Assert.Contains("Sound: logo", Output);

		Sp.SoundEnabled = false;
		ClearOutput();
		Press("Logo", "PlaySoundNow");
		// With sound off, the logo plays nothing.
		Assert.DoesNotContain("Sound:", Output);
	}
}
