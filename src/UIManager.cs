/*
 * Runs the game's menus, HUD, shop, settings, revive, end-game and in-app purchase screens. It
 * turns button presses and game events into animator parameters, canvas toggles and changes to
 * persisted state. Screens change through the "State" integer and "ShowShop" bool on uiAnimator.
 * Coins, best score, settings and unlocked characters are read from and written to the
 * StatePersister cached in Awake. Coin texts and shop buttons are rebuilt after each action that
 * can change coins or unlocked characters, including callbacks from the in-app manager, revive
 * controller and ads manager that OnEnable subscribes to.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// These values are written to the animator's "State" integer. VideoShowedSuccessfully reads
    /// that integer back, so the numbers must match the animator's transition conditions.
    /// </summary>
    private const int kUIStateStartScreen = 1;
    private const int kUIStateEndGameScreen = 2;
    private const int kUIStateReviveScreen = 3;
    private const int kUIStateGameRunnig = 4;

    public GameObject logo;
    public Animator uiAnimator;
    public GameManager gameManager = null;
    public ScrollController charScrollController;

    [Header("Settings")]
    public GameObject settingsCanvas;
    public Image soundSettingsIcon;
    public Image musicSettingsIcon;
    public Image recSettingsIcon;

    [Header("Power buttons")]
    public PowerButtonController[] powerButtons;
    public GameObject[] powerupIcons;

    [Space]
    public Text totalCoinsText;
    public BGController bgController;

    [Header("End game node")]
    public Text endGameNodeScoreText;
    public Text endGameNodeBestScoreText;
    /// <summary>
    /// Shows "EARN " followed by the coins a rewarded video grants, set in SwitchToEndGameUI.
    /// </summary>
    public TMPro.TextMeshProUGUI earnForVideoPriceText;
    /// <summary>
    /// Shown on the end-game screen only when a "p_watch_video" ad is available. It is hidden again
    /// once the reward is paid.
    /// </summary>
    public GameObject earnButton;
    public GameObject newBest;
    public ReviveController reviveController;
    [Space]
    [SerializeField]
    private Texture2D _icon;

    [Header("Shop node")]
    public Text charShopName;
    public GameObject selectButton;
    public GameObject selectedButton;
    public GameObject buyCoinsButton;
    public GameObject buyInAppButton;
    public GameObject likeButton;
    public Text buyCoinsPriceText;
    public Text buyInAppPriceText;
    public GameObject unlockAllShopButton;
    public Text unlockAllShopButtonPriceText;

    [Header("Pics")]
    public Sprite soundEnabledIcon;
    public Sprite soundDisabledIcon;
    public Sprite musicEnabledIcon;
    public Sprite musicDisabledIcon;
    public Sprite recEnabledIcon;
    public Sprite recDisabledIcon;

    [Header("HUD")]
    public Text currentScoreHUDText;
    public Text totalScoreHUDText;
    public GameObject sonarIndicator;

    [Header("IAP")]
    public GameObject IAPCanvas;
    public TMPro.TextMeshProUGUI coins1NumberOfCoins;
    public TMPro.TextMeshProUGUI coins2NumberOfCoins;
    public TMPro.TextMeshProUGUI coins3NumberOfCoins;

    public TMPro.TextMeshProUGUI coins1Price;
    public TMPro.TextMeshProUGUI coins2Price;
    public TMPro.TextMeshProUGUI coins3Price;
    public TMPro.TextMeshProUGUI unlockAllPrice;

    public GameObject unlockAllIapBlock;
    public GameObject unlockAllLine;
    public GameObject connectingCanvas;
    public GameObject restoreButton;

    [Header("Powerup descriptions")]
    public GameObject powerDescCanvas;

    private SoundManager _soundManager;
    private StatePersister _sp;

    /// <summary>
    /// Caches the sound manager and state persister. Nearly every method here uses them, so Awake
    /// must run before any UI hook fires.
    /// </summary>
    private void Awake()
    {
        _soundManager = Toolbox.Instance.soundManager;
        _sp = Toolbox.Instance.statePersister;
    }

    private void Start()
    {
        // The restore button starts hidden, and nothing in this class shows it again.
        restoreButton.SetActive(false);
        UpdateSettingsButtonsSprites();
        UpdateTotalCoinsText();
        // When all powerups are disabled, every power button is hidden. Otherwise the powerups
        // manager restores the buttons' checks.
        if (Toolbox.Instance.powerupsManager.allPowerupsDisabled)
        {
            for (int i = 0; i < powerButtons.Length; i++)
            {
                powerButtons[i].gameObject.SetActive(false);
            }
        }
        else
        {
            Toolbox.Instance.powerupsManager.RestorePowerButtonChecks();
        }

        bgController.ChangeColor(false);

        // StartAdAtPlace("p_alert") is always called first, for its side effect. "p_startup" is
        // started only if that call returns false, popup ads are disabled, and a
        // "p_corner_main_menu" ad is available.
        if (ELBELIA.AdsManagerSingleton.AdsManager.Instance.StartAdAtPlace("p_alert") == false
            && _sp.PopupAdsEnabled == false
            && ELBELIA.AdsManagerSingleton.AdsManager.Instance.IsAdAvailable("p_corner_main_menu"))
        {
            ELBELIA.AdsManagerSingleton.AdsManager.Instance.StartAdAtPlace("p_startup");
        }
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable. Without it, handlers would pile
    /// up across enable cycles and fire on a disabled object.
    /// </summary>
    private void OnEnable()
    {
        charScrollController.OnScrollCharChanged += ShopCharChangedByDrag;
        reviveController.OnNeedToUpdateCoins += NeedToUpdateCoinsTotalCoinsText;

        Toolbox.Instance.inAppManager.OnNeedToHideScreen += NeedToHideScreen;
        Toolbox.Instance.inAppManager.OnNeedToUnHideScreen += NeedToUnHideScreen;
        Toolbox.Instance.inAppManager.OnCoinsAddedFromInApp += CoinsAddedFromInApp;
        Toolbox.Instance.inAppManager.OnBoughtUnlockAll += CharsListUpdated;
        Toolbox.Instance.inAppManager.OnCharAddedFromInApp += CharsListUpdated;

        ELBELIA.AdsManagerSingleton.AdsManager.Instance.OnPlaceFinished += VideoShowedSuccessfully;
    }

    private void OnDisable()
    {
        charScrollController.OnScrollCharChanged -= ShopCharChangedByDrag;
        reviveController.OnNeedToUpdateCoins -= NeedToUpdateCoinsTotalCoinsText;
        // The null checks skip unsubscribing when the Toolbox or ads singleton instance is null,
        // instead of dereferencing it.
        if (Toolbox.Instance != null)
        {
            Toolbox.Instance.inAppManager.OnNeedToHideScreen -= NeedToHideScreen;
            Toolbox.Instance.inAppManager.OnNeedToUnHideScreen -= NeedToUnHideScreen;
            Toolbox.Instance.inAppManager.OnCoinsAddedFromInApp -= CoinsAddedFromInApp;
            Toolbox.Instance.inAppManager.OnBoughtUnlockAll -= CharsListUpdated;
            Toolbox.Instance.inAppManager.OnCharAddedFromInApp -= CharsListUpdated;
        }

        if (ELBELIA.AdsManagerSingleton.AdsManager.Instance != null)
        {
            ELBELIA.AdsManagerSingleton.AdsManager.Instance.OnPlaceFinished -= VideoShowedSuccessfully;
        }
    }

    /// <summary>
    /// Refreshes coins before the revive controller prepares the next try, then moves the animator
    /// to the revive screen.
    /// </summary>
    public void SwitchToReviveUI(int currentScore)
    {
        _soundManager.PlayPopupSound();
        UpdateTotalCoinsText();
        reviveController.PrepareNextTry(currentScore);

        uiAnimator.SetInteger("State", kUIStateReviveScreen);
    }

    /// <summary>
    /// The best score is saved before endGameNodeBestScoreText is set, so a new record shows the
    /// current score. For example, a best of 40 and a run of 55 store 55 and display 55.
    /// </summary>
    public void SwitchToEndGameUI(int currentScore)
    {
        bgController.ChangeColor(false);
        gameManager.UpdateChar();

        _soundManager.PlayPopupSound();
        UpdateTotalCoinsText();
        endGameNodeScoreText.text = currentScore.ToString();
        // The marker is hidden first, so one from an earlier run can't stay visible when this run
        // sets no new best.
        newBest.SetActive(false);

        if (currentScore > _sp.BestScore)
        {
            _sp.BestScore = currentScore;
            // Invoke looks up the method by name, so renaming AnimateNewBest silently breaks the
            // delayed marker.
            Invoke("AnimateNewBest", 0.5f);
        }
        // nameof passes the identifier text "leaderboard_best_score", not the value of that
        // member.
        Toolbox.Instance.gameCenterManager.ReportScore(nameof(GPGSIds.leaderboard_best_score), currentScore);

        earnButton.SetActive(ELBELIA.AdsManagerSingleton.AdsManager.Instance.IsAdAvailable("p_watch_video"));
        earnForVideoPriceText.text = "EARN " + _sp.CoinsForVideo.ToString();

        endGameNodeBestScoreText.text = _sp.BestScore.ToString();

        uiAnimator.SetInteger("State", kUIStateEndGameScreen);

        DeactivateSonar();

        // With popup ads disabled, the "p_game_over" placement is tried first.
        // "p_corner_game_over" is the fallback when the first is unavailable.
        if (_sp.PopupAdsEnabled == false
            && ELBELIA.AdsManagerSingleton.AdsManager.Instance.IsAdAvailable("p_game_over")) 
        {
            ELBELIA.AdsManagerSingleton.AdsManager.Instance.StartAdAtPlace("p_game_over");
        }
        else if (_sp.PopupAdsEnabled == false
             && ELBELIA.AdsManagerSingleton.AdsManager.Instance.IsAdAvailable("p_corner_game_over"))
        {
            ELBELIA.AdsManagerSingleton.AdsManager.Instance.StartAdAtPlace("p_corner_game_over");
        }
    }

    /// <summary>
    /// The shop opens only from the dead or start-screen states. It shows the selected character's
    /// name, buttons and scroll position.
    /// </summary>
    public void SwitchToShopUI()
    {
        UpdateTotalCoinsText();
        if (_sp.gameState == Constants.GameState.GameDead
            || _sp.gameState == Constants.GameState.GameStartScreen)
        {
            charShopName.text = _sp.chars[_sp.CurrentCharIndex].name.ToUpper();
            Toolbox.Instance.soundManager.PlayPopupSound();
            uiAnimator.SetBool("ShowShop", true);
            UpdateShopButtons(_sp.CurrentCharIndex);
            charScrollController.MoveToCharNumber(_sp.CurrentCharIndex, true);
        }
    }

    public void SwitchToRunningGameUI()
    {
        HideSettingsAndShareCanvas();
        _soundManager.PlayPopupSound();
        uiAnimator.SetInteger("State", kUIStateGameRunnig);
    }

    public void ShowLogo()
    {
        logo.GetComponent<Animator>().SetTrigger("Appear");
    }

    public void HideLogo()
    {
        logo.GetComponent<Animator>().SetTrigger("Disappear");
    }

    /// <summary>
    /// Reads the previous score back from the HUD text, so that text must always hold an integer
    /// string, or int.Parse throws. The scale pulse plays only when the score went up, for example
    /// from 7 to 8.
    /// </summary>
    public void UpdateHUDscores(int currScore, int totalScore)
    {
        int last = int.Parse(currentScoreHUDText.text);
        currentScoreHUDText.text = currScore.ToString();
        totalScoreHUDText.text = totalScore.ToString();

        if (last < currScore)
        {
            currentScoreHUDText.GetComponent<OneTimeScaler>().ScaleUpNow();
        }
    }

    public void ResumeGame()
    {
        SwitchToRunningGameUI();
        gameManager.ResumeGameAfterRevive();
    }

    public void ActivateSonar()
    {
        sonarIndicator.SetActive(true);
    }

    public void DeactivateSonar()
    {
        sonarIndicator.SetActive(false);
    }

    /// <summary>
    /// Loops over activePowerups, so powerupIcons needs at least as many entries. When
    /// allPowerupsDisabled is set, every icon is hidden.
    /// </summary>
    public void UpdateInGamePowerIcons()
    {
        PowerupsManager pm = Toolbox.Instance.powerupsManager;

        for (int i = 0; i < pm.activePowerups.Length; i++)
        {
            if (pm.activePowerups[i] 
                && pm.allPowerupsDisabled == false)
            {
                powerupIcons[i].SetActive(true);
            }
            else
            {
                powerupIcons[i].SetActive(false);
            }
        }
    }

    #region UI HOOKS

    /// <summary>
    /// The JPG is written to the persistent data path only on the first share. Later shares reuse
    /// that file even if _icon changes.
    /// </summary>
    public void ShareButtonPressed()
    {
        _soundManager.PlayButtonSound();
        string texturePath = Application.persistentDataPath + "/" + "icon" + ".jpg";

        if (File.Exists(texturePath) == false)
        {
            MyDebug.Log("UIM: Image file not found, writing new one");

            byte[] bytesTexture = _icon.EncodeToJPG();
            MyDebug.Log("UIM: Encoded to " + bytesTexture.Length + " bytes");
            File.WriteAllBytes(texturePath, bytesTexture);
            MyDebug.Log("UIM: file closed");
        }

        MyDebug.Log("UIM: image path " + texturePath);

        // ShareString is a format string, and currentScore fills placeholder {0}.
        string shareText = string.Format(_sp.ShareString, gameManager.currentScore);

        GetComponent<NativeShare>().Share(shareText, texturePath, _sp.ShareURL, string.Empty);
    }

    public void SettingsButtonPressed()
    {
        _soundManager.PlayButtonSound();
        if (settingsCanvas.activeSelf)
        {
            settingsCanvas.SetActive(false);
        }
        else
        {
            settingsCanvas.SetActive(true);
        }
    }

    public void SoundButtonPressed()
    {
        _sp.SoundEnabled = !_sp.SoundEnabled;
        UpdateSettingsButtonsSprites();

        _soundManager.PlayButtonSound();
    }

    public void MusicButtonPressed()
    {
        _soundManager.PlayButtonSound();
        _sp.MusicEnabled = !_sp.MusicEnabled;
        UpdateSettingsButtonsSprites();

        if (_sp.MusicEnabled == false)
        {
            Toolbox.Instance.soundManager.StopMusic();
        }
        else
        {
            Toolbox.Instance.soundManager.PlayMusic();
        }
    }

    public void EvpButtonPressed()
    {
        _soundManager.PlayButtonSound();
    }

    /// <summary>
    /// Char update and sonar deactivation happen on every press. The game itself starts only from
    /// the dead or start-screen state. A restart also resets the background color.
    /// </summary>
    public void PlayButtonPressed(bool fromRestart = false)
    {
        _soundManager.PlayButtonSound();
        gameManager.UpdateChar();
        DeactivateSonar();

        if ((_sp.gameState == Constants.GameState.GameDead ||
            _sp.gameState == Constants.GameState.GameStartScreen))
        {
            if (fromRestart)
            {
                bgController.ChangeColor(false);
            }
            gameManager.StartGameFirstTime();
            SwitchToRunningGameUI();
        }
    }

    public void LeadersButtonPressed()
    {
        _soundManager.PlayButtonSound();
        if ((_sp.gameState == Constants.GameState.GameDead ||
            _sp.gameState == Constants.GameState.GameStartScreen))
        {
            Toolbox.Instance.gameCenterManager.ShowLeaderboard();
        }
    }

    public void ShopButtonPressed()
    {
        _soundManager.PlayButtonSound();
        SwitchToShopUI();
    }

    public void BackButtonPressed()
    {
        _soundManager.PlayButtonSound();
        HideSettingsAndShareCanvas();
        uiAnimator.SetBool("ShowShop", false);
    }

    public void SelectButtonPressed()
    {
        // The scrolled-to index is stored before UpdateChar, so the game picks up the new
        // character. BackButtonPressed then closes the shop.
        _sp.CurrentCharIndex = charScrollController.currentCharIndex;
        gameManager.UpdateChar();
        BackButtonPressed();
    }

    public void SelectedButtonPressed()
    {
        BackButtonPressed();
    }

    public void BuyInAppButtonPressed()
    {
        _soundManager.PlayButtonSound();
        BuyCharForInApp(charScrollController.currentCharIndex);
    }

    public void BuyCoinsButtonPressed()
    {
        _soundManager.PlayButtonSound();
        BuyCharForCoins(charScrollController.currentCharIndex);
    }

    /// <summary>
    /// Unlocks the like-gated characters right after opening the URL, with nothing to confirm the
    /// like. Buttons and colors are then refreshed to show the unlock.
    /// </summary>
    public void LikeButtonPressed()
    {
        _soundManager.PlayButtonSound();
        Application.OpenURL(_sp.FBLikeURL);
        _sp.OpenCharsForLike();
        UpdateShopButtons(charScrollController.currentCharIndex);
        charScrollController.UpdateCharColors();
    }

    /// <summary>
    /// Toggles the canvas rather than only opening it: a call while it is open closes it. Price
    /// texts are refreshed first. Callers that already played sounds pass false.
    /// </summary>
    public void OpenIAPCanvas(bool withSounds = true)
    {
        if (withSounds)
        {
            _soundManager.PlayButtonSound();
            _soundManager.PlayPopupSound();
        }
        
        UpdateInAppCanvasTexts();
        IAPCanvas.SetActive(!IAPCanvas.activeSelf);
    }

    public void CloseIAPCanvasButtonPressed()
    {
        _soundManager.PlayPopupSound();
        IAPCanvas.SetActive(false);
    }

    public void BuyUnlockAllButtonPressed()
    {
        _soundManager.PlayButtonSound();
        Toolbox.Instance.inAppManager.BuyUnlockAll();
    }

    /// <summary>
    /// The three coin buttons map to in-app indices 1, 2 and 3.
    /// </summary>
    public void BuyCoins1ButtonPressed()
    {
        _soundManager.PlayButtonSound();
        Toolbox.Instance.inAppManager.BuyCoinsByInAppIndex(1);
    }

    public void BuyCoins2ButtonPressed()
    {
        _soundManager.PlayButtonSound();
        Toolbox.Instance.inAppManager.BuyCoinsByInAppIndex(2);
    }

    public void BuyCoins3ButtonPressed()
    {
        _soundManager.PlayButtonSound();
        Toolbox.Instance.inAppManager.BuyCoinsByInAppIndex(3);
    }

    public void RestoreButtonPressed()
    {
        _soundManager.PlayButtonSound();
        Toolbox.Instance.inAppManager.RestorePurchases();
    }

    public void ClosePowerDescCanvas()
    {
        _soundManager.PlayButtonSound();
        powerDescCanvas.SetActive(false);
        _soundManager.PlayPopupSound();
    }

    public void PowerButton0Pressed()
    {
        PowerButtonPressedActions(0);
    }
    public void PowerButton1Pressed()
    {
        PowerButtonPressedActions(1);
    }
    public void PowerButton2Pressed()
    {
        PowerButtonPressedActions(2);
    }
    /// <summary>
    /// Uses the button that PowerButtonPressedActions stored in the description canvas, so that
    /// method must run first. Example: with 120 coins and a price of 100, 20 coins remain and the
    /// timer refills. With 80 coins, the description closes and the purchase canvas opens without
    /// extra sounds.
    /// </summary>
    public void RefillButtonPressed()
    {
        PowerButtonController pbc = powerDescCanvas.GetComponent<PowerDescController>().pbc;

        int price = Toolbox.Instance.powerupsManager.GetRefillPrice((int)pbc.buttonIndex);

        if (_sp.TotalCoins >= price)
        {
            _soundManager.PlayButtonSound();
            _sp.TotalCoins -= price;
            UpdateTotalCoinsText();
            Toolbox.Instance.powerupsManager.RefillButtonTimer((int)pbc.buttonIndex);
            powerDescCanvas.GetComponent<PowerDescController>().UpdateTimerAndPowers();

        }
        else
        {
            ClosePowerDescCanvas();
            OpenIAPCanvas(false);
        }
    }

    /// <summary>
    /// pdc.pbc is assigned before the view switch, because the views and RefillButtonPressed read
    /// it. A full powerup gets the full view; any other gets the timer view.
    /// </summary>
    private void PowerButtonPressedActions(int powerButtonIndex)
    {
        PowerDescController pdc = powerDescCanvas.GetComponent<PowerDescController>();
        _soundManager.PlayButtonSound();

        powerDescCanvas.SetActive(true);
        _soundManager.PlayPopupSound();

        pdc.pbc = powerButtons[powerButtonIndex];

        if (Toolbox.Instance.powerupsManager.IsFull(powerButtonIndex))
        {
            pdc.SwitchToFullView();
        }
        else
        {
            pdc.SwitchToTimerView();
        }

        pdc.SwitchToPowerupIndex(powerButtonIndex);
    }
    #endregion

    public void ShowVideoADButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        
        if (ELBELIA.AdsManagerSingleton.AdsManager.Instance.IsAdAvailable("p_watch_video"))
        {
            ELBELIA.AdsManagerSingleton.AdsManager.Instance.StartAdAtPlace("p_watch_video");
        }
    }

    public void ShopCharChangedByDrag(int charIndex)
    {
        charShopName.text = _sp.chars[charIndex].name.ToUpper();
        UpdateShopButtons(charIndex);
    }

    /// <summary>
    /// Pays the video reward only while the animator is in the end-game state. A "p_watch_video"
    /// completion seen in any other state grants nothing here. The earn button is then hidden.
    /// </summary>
    private void VideoShowedSuccessfully(string place)
    {
        if (place == "p_watch_video")
        {
            if (uiAnimator.GetInteger("State") == kUIStateEndGameScreen)
            {
                _sp.TotalCoins += _sp.CoinsForVideo;
                UpdateTotalCoinsText();

                earnButton.SetActive(false);
            }
        }
    }

    private void NeedToUpdateCoinsTotalCoinsText()
    {
        UpdateTotalCoinsText();
    }

    /// <summary>
    /// Shows the connecting overlay when the in-app manager raises OnNeedToHideScreen.
    /// NeedToUnHideScreen hides it again.
    /// </summary>
    private void NeedToHideScreen()
    {
        MyDebug.Log("UIManager: NeedToHideScreen");

        connectingCanvas.SetActive(true);
    }

    private void NeedToUnHideScreen()
    {
        MyDebug.Log("UIManager: NeedToUnHideScreen");

        connectingCanvas.SetActive(false);
    }

    private void CoinsAddedFromInApp()
    {
        UpdateTotalCoinsText();
        UpdateShopButtons(charScrollController.currentCharIndex);
    }

    /// <summary>
    /// Runs both after unlock-all and after a single character is bought through in-app. It
    /// refreshes purchase texts, character colors and the shop buttons for the character in view.
    /// </summary>
    private void CharsListUpdated()
    {
        UpdateInAppCanvasTexts();
        charScrollController.UpdateCharColors();
        UpdateShopButtons(charScrollController.currentCharIndex);
    }

    /// <summary>
    /// Only characters that are not yet opened can be bought. A price tier other than High or Low
    /// leaves the price at 0. When the player can't afford the price, the purchase canvas is
    /// toggled instead.
    /// </summary>
    private void BuyCharForCoins(int charIndex)
    {
        StatePersister sp = _sp;
        if (sp.IfCharOpened(sp.chars[charIndex].name) == false)
        {
            int price = 0;
            if (sp.chars[charIndex].priceTier == StatePersister.PriceTier.HighPrice)
            {
                price = sp.HighPriceTier;
            }
            else if (sp.chars[charIndex].priceTier == StatePersister.PriceTier.LowPrice)
            {
                price = sp.LowPriceTier;
            }

            if (sp.TotalCoins >= price)
            {
                sp.TotalCoins -= price;
                sp.OpenChar(sp.chars[charIndex].name);
                UpdateTotalCoinsText();
                UpdateShopButtons(charScrollController.currentCharIndex);
                charScrollController.UpdateCharColors();
            }
            else
            {
                OpenIAPCanvas(false);
            }
        }
    }

    /// <summary>
    /// Only starts the store purchase. The unlock arrives later through OnCharAddedFromInApp, which
    /// CharsListUpdated handles.
    /// </summary>
    private void BuyCharForInApp(int charIndex)
    {
        StatePersister sp = _sp;
        if (sp.IfCharOpened(sp.chars[charIndex].name) == false)
        {
            Toolbox.Instance.inAppManager.BuyCharByInAppIndex(sp.chars[charIndex].inAppIndex);
        }
    }

    private void AnimateNewBest()
    {
        newBest.SetActive(true);
    }

    #region HELPERS

    private void UpdateTotalCoinsText()
    {
        totalCoinsText.text = _sp.TotalCoins.ToString();
    }

    private void HideSettingsAndShareCanvas()
    {
        if (settingsCanvas.activeSelf)
        {
            settingsCanvas.SetActive(false);
        }
    }

    private void UpdateSettingsButtonsSprites()
    {
        if (_sp.SoundEnabled)
        {
            soundSettingsIcon.sprite = soundEnabledIcon;
        }
        else
        {
            soundSettingsIcon.sprite = soundDisabledIcon;
        }

        if (_sp.MusicEnabled)
        {
            musicSettingsIcon.sprite = musicEnabledIcon;
        }
        else
        {
            musicSettingsIcon.sprite = musicDisabledIcon;
        }
    }

    /// <summary>
    /// The unlock-all block is hidden once everything is unlocked, but is never shown again here.
    /// ShopValues indices 0 to 2 pair with in-app indices 1 to 3.
    /// </summary>
    private void UpdateInAppCanvasTexts()
    {
        if (_sp.AllCharsUnlocked)
        {
            unlockAllIapBlock.SetActive(false);
            unlockAllLine.SetActive(false);
        }

        coins1NumberOfCoins.text = _sp.ShopValues[0].ToString();
        coins2NumberOfCoins.text = _sp.ShopValues[1].ToString();
        coins3NumberOfCoins.text = _sp.ShopValues[2].ToString();

        coins1Price.text = Toolbox.Instance.inAppManager.GetPriceForCoinsInAppByIndex(1);
        coins2Price.text = Toolbox.Instance.inAppManager.GetPriceForCoinsInAppByIndex(2);
        coins3Price.text = Toolbox.Instance.inAppManager.GetPriceForCoinsInAppByIndex(3);
        unlockAllPrice.text = Toolbox.Instance.inAppManager.GetPriceForUnlockAllInApp();
    }

    /// <summary>
    /// Branch order matters. The selected character always shows "selected", even if locked. Next,
    /// an opened character, or any character once all are unlocked, shows "select". Only then does
    /// howToGet pick the purchase button.
    /// </summary>
    private void UpdateShopButtons(int charIndex)
    {
        if (_sp.AllCharsUnlocked)
        {
            unlockAllShopButton.SetActive(false);
        }
        else
        {
            unlockAllShopButtonPriceText.text = Toolbox.Instance.inAppManager.GetPriceForUnlockAllInApp();
        }

        StatePersister.HowToGet howToGet = _sp.chars[charIndex].howToGet;

        if (charIndex == _sp.CurrentCharIndex)
        {
            selectedButton.SetActive(true);
            selectButton.SetActive(false);
            buyCoinsButton.SetActive(false);
            buyInAppButton.SetActive(false);
            likeButton.SetActive(false);
        }
        else
        if (_sp.IfCharOpened(_sp.chars[charIndex].name) || _sp.AllCharsUnlocked)
        {
            selectedButton.SetActive(false);
            selectButton.SetActive(true);
            buyCoinsButton.SetActive(false);
            buyInAppButton.SetActive(false);
            likeButton.SetActive(false);
        }
        else
        {
            switch(howToGet)
            {
                case StatePersister.HowToGet.ForCoins:
                {
                    selectedButton.SetActive(false);
                    selectButton.SetActive(false);
                    buyCoinsButton.SetActive(true);
                    buyInAppButton.SetActive(false);
                    likeButton.SetActive(false);
                    // The price turns red when coins fall short of the tier. For example, 50 coins
                    // against a LowPriceTier of 100 gives red text; 150 coins keeps it black.
                    buyCoinsPriceText.color = Color.black;

                    if (_sp.chars[charIndex].priceTier == StatePersister.PriceTier.HighPrice)
                    {
                        buyCoinsPriceText.text = _sp.HighPriceTier.ToString();
                        if (_sp.TotalCoins < _sp.HighPriceTier)
                        {
                            buyCoinsPriceText.color = Color.red;
                        }
                    }
                    else if (_sp.chars[charIndex].priceTier == StatePersister.PriceTier.LowPrice)
                    {
                        buyCoinsPriceText.text = _sp.LowPriceTier.ToString();
                        if (_sp.TotalCoins < _sp.LowPriceTier)
                        {
                            buyCoinsPriceText.color = Color.red;
                        }
                    }
                    break;
                }
                // Only the coins button is activated here. The in-app price text is still filled
                // in.
                case StatePersister.HowToGet.ForCoinsAndInApp:
                {
                    selectedButton.SetActive(false);
                    selectButton.SetActive(false);
                    buyCoinsButton.SetActive(true);
                    buyInAppButton.SetActive(false);
                    likeButton.SetActive(false);

                    if (_sp.chars[charIndex].priceTier == StatePersister.PriceTier.HighPrice)
                    {
                        buyCoinsPriceText.text = _sp.HighPriceTier.ToString();
                    }
                    else if (_sp.chars[charIndex].priceTier == StatePersister.PriceTier.LowPrice)
                    {
                        buyCoinsPriceText.text = _sp.LowPriceTier.ToString();
                    }

                    buyInAppPriceText.text = Toolbox.Instance.inAppManager.GetPriceForCharInAppByIndex(_sp.chars[charIndex].inAppIndex);
                    break;
                }
                case StatePersister.HowToGet.ForInApp:
                {
                    selectedButton.SetActive(false);
                    selectButton.SetActive(false);
                    buyCoinsButton.SetActive(false);
                    buyInAppButton.SetActive(true);
                    likeButton.SetActive(false);

                    buyInAppPriceText.text = Toolbox.Instance.inAppManager.GetPriceForCharInAppByIndex(_sp.chars[charIndex].inAppIndex);
                    break;
                }
                case StatePersister.HowToGet.ForLike:
                {
                    selectedButton.SetActive(false);
                    selectButton.SetActive(false);
                    buyCoinsButton.SetActive(false);
                    buyInAppButton.SetActive(false);
                    likeButton.SetActive(true);
                    break;
                }
                // An unrecognised howToGet value lets the character be selected directly.
                default:
                {
                    selectedButton.SetActive(false);
                    selectButton.SetActive(true);
                    buyCoinsButton.SetActive(false);
                    buyInAppButton.SetActive(false);
                    likeButton.SetActive(false);
                    break;
                }
            }
        }
    }
    #endregion
}
