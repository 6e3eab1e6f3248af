/*
 * Builds the preloader and game scenes in code. Register hands Host one builder per scene name,
 * and each builder creates objects, adds components and fills their fields as a loaded scene
 * would. The preloader makes the managers, fills the character list, the power-up data and the
 * store prices, and ends with a NextSceneLoader aimed at "Game". The game builder reads those
 * characters back through Toolbox, so Game can only be built after Preloader has run. Set reaches
 * private fields by reflection, and Status reports one line from the objects both builders create.
 */
using System;
using System.Reflection;
using ELBELIA.AdsManagerSingleton;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's two scenes, built in code with the inspector data that their scene files would hold.
/// Art and sounds are blank placeholders.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Only records the builders; a scene is built when Host.LoadScene names it, as Main does for
	/// "Preloader".
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene("Preloader", BuildPreloader);
		Host.RegisterScene("Game", BuildGame);
	}

	// Sets a private [SerializeField] field, as scene loading does.
	public static void Set(object target, string field, object value)
	{
		// Climbs from the runtime type through its base types, because DeclaredOnly makes GetField
		// see only the fields each type declares itself, so a private field on a base class is
		// found only at its own level.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		// Reached when no type in the chain declares the field, so a misspelled or renamed field
		// fails while the scene is built instead of staying unset.
		throw new MissingFieldException(target.GetType().Name, field);
	}

	private static GameObject Obj(string name, Transform parent = null, bool ui = false, bool active = true, string tag = null)
	{
		// UI objects get a RectTransform from the start; parenting uses worldPositionStays false,
		// and activity is set last, after the parent and tag.
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		if (tag != null) go.tag = tag;
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Unlike Obj, this defaults to a UI object, so the manager objects below pass false for ui.
	/// </summary>
	private static T Add<T>(string name, Transform parent = null, bool ui = true, bool active = true) where T : Component
	{
		return Obj(name, parent, ui, active).AddComponent<T>();
	}

	private static Text Label(string name, Transform parent, string text = "")
	{
		// HUD labels get "0" through the text argument, so Status shows a number before any round
		// has set them.
		Text t = Add<Text>(name, parent);
		t.text = text;
		return t;
	}

	private static TextMeshProUGUI Tmp(string name, Transform parent) { return Add<TextMeshProUGUI>(name, parent); }

	/// <summary>
	/// Width and height also size the box collider in Field, so a field object's sprite and
	/// collider match.
	/// </summary>
	private static Sprite Blank(string name, float width = 1f, float height = 1f) { return new Sprite(name, width, height); }

	private static void BuildPreloader()
	{
		// Its Awake puts it into Toolbox, where BuildGame and Status find it.
		StatePersister sp = Add<StatePersister>("StatePersister", null, false);
		// One CharInfo per CharTypes name, in enum order; ways and inAppIndexes are read at that
		// same position, so each needs at least as many entries as the enum has names or the loop
		// throws.
		string[] names = Enum.GetNames(typeof(Constants.CharTypes));
		StatePersister.HowToGet[] ways = {
			StatePersister.HowToGet.ForCoins, StatePersister.HowToGet.ForCoins, StatePersister.HowToGet.ForCoins,
			StatePersister.HowToGet.ForLike, StatePersister.HowToGet.ForCoinsAndInApp, StatePersister.HowToGet.ForCoins,
			StatePersister.HowToGet.ForInApp, StatePersister.HowToGet.ForCoinsAndInApp, StatePersister.HowToGet.ForLike,
			StatePersister.HowToGet.ForInApp };
		// The in-app characters, at positions 4, 6, 7 and 9, carry indexes 1 to 4, one each,
		// matching the four character products priced below; the zeros sit on coin and like
		// characters, which OpenCharByInAppIndex skips by howToGet.
		int[] inAppIndexes = { 0, 0, 0, 0, 1, 0, 2, 3, 0, 4 };
		sp.chars = new StatePersister.CharInfo[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			// Even positions get LowPrice and odd ones HighPrice, so position 3 is HighPrice;
			// bigSprite is also the picture the shop list shows for the character.
			sp.chars[i] = new StatePersister.CharInfo
			{
				name = names[i],
				howToGet = ways[i],
				priceTier = i % 2 == 0 ? StatePersister.PriceTier.LowPrice : StatePersister.PriceTier.HighPrice,
				inAppIndex = inAppIndexes[i],
				bigSprite = Blank(names[i] + "Big", 2f, 3f),
				soundNode = new InAudioNode(names[i] + "Sound")
			};
		}
		sp.waterColors = new[] { new Color(0.1f, 0.4f, 0.8f), new Color(0.1f, 0.6f, 0.6f), new Color(0.2f, 0.3f, 0.6f), new Color(0.0f, 0.5f, 0.7f) };
		sp.waveColors = new[] { new Color(0.6f, 0.8f, 1f), new Color(0.6f, 1f, 0.9f), new Color(0.7f, 0.7f, 1f), new Color(0.5f, 0.9f, 1f) };

		PowerupsManager pm = Add<PowerupsManager>("PowerupsManager", null, false);
		// All six arrays are in Constants.PowerupIndexes order, one entry per power, and
		// PowerupsManager reads the counts, recharge times and prices by that index.
		pm.names = new[] { "Shield", "Double coins", "Shockwave" };
		pm.descriptions = new[] { "Takes one hit,from a shark", "Every coin,counts twice", "Knocks all sharks,down now and then" };
		pm.icons = new[] { Blank("ShieldIcon"), Blank("DoubleCoinsIcon"), Blank("ShockwaveIcon") };
		pm.maxNumberOfPowers = new[] { 3, 3, 3 };
		// Recharge seconds per power: a Shield count of 1 with its next time T, checked at T+700,
		// becomes 2 at T, then 3 at T+600, and stops there because 3 is the max.
		pm.secondsToNextPower = new[] { 600f, 900f, 1200f };
		pm.refillPrices = new[] { 50, 100, 150 };

		SoundManager sm = Add<SoundManager>("SoundManager", null, false);
		sm.playMusicOnStart = true;
		// Fills each public InAudioNode field by reflection, naming the node after its field minus
		// "SoundNode", so a new node field on SoundManager needs no line here.
		foreach (FieldInfo f in typeof(SoundManager).GetFields())
			if (f.FieldType == typeof(InAudioNode))
				f.SetValue(sm, new InAudioNode(f.Name.Replace("SoundNode", "")));
		sm.musicGroup = new InMusicGroup("MainTheme");

		ParseManager parse = Add<ParseManager>("ParseManager", null, false);
		parse.anonLoginAtStart = true;

		// One object carries the verifier, the in-app manager and GameCenterManager; the verifier
		// gets the ParseManager, and the in-app manager gets the verifier, through their private
		// fields.
		GameObject iap = Obj("InAppManager");
		InAppVerifier verifier = iap.AddComponent<InAppVerifier>();
		Set(verifier, "_pm", parse);
		InAppManager inApp = iap.AddComponent<InAppManager>();
		Set(inApp, "_verifier", verifier);
		// The store's price list.
		for (int i = 1; i <= 3; i++)
			UnityEngine.Purchasing.StandInStore.Prices[inApp.kCoinsIAPProductIDPrefix + i] = 2m * i - 1.01m;
		// The coin loop above prices products 1 to 3 at 0.99, 2.99 and 4.99; these are the four
		// character products, one per in-app index the characters carry.
		for (int i = 1; i <= 4; i++)
			UnityEngine.Purchasing.StandInStore.Prices[inApp.kCharIAPProductIDPrefix + i] = 1.99m;
		UnityEngine.Purchasing.StandInStore.Prices[inApp.kUnlockAllProductID] = 6.99m;

		// GameCenterManager does not keep itself through loads, so it sits on a manager that does.
		GameCenterManager gcm = iap.AddComponent<GameCenterManager>();
		// One leaderboard; nameof gives the constant's identifier as its name, and the constant's
		// value is its Android ID.
		Set(gcm, "_leaderboards", new[] { new GameCenterManager.Leaderboard { name = nameof(GPGSIds.leaderboard_best_score), androidID = GPGSIds.leaderboard_best_score } });

		Add<AdsManager>("AdsManager", null, false);
		// Made last and pointed at "Game", the name Register gives BuildGame.
		Add<NextSceneLoader>("NextSceneLoader", null, false).sceneToLoad = "Game";
	}

	private static void BuildGame()
	{
		// The StatePersister made in the preloader; the shop list below reads its chars.
		StatePersister sp = Toolbox.Instance.statePersister;

		// Camera and background.
		GameObject camObj = Obj("Main Camera", tag: "MainCamera");
		// A z of -10 keeps the camera in front of the field objects, which all sit at z 0.
		camObj.transform.position = new Vector3(0f, 0f, -10f);
		camObj.AddComponent<Camera>();
		CameraColorTo colorTo = camObj.AddComponent<CameraColorTo>();
		Animator cameraAnimator = camObj.AddComponent<Animator>();
		BGController bg = Add<BGController>("Background", null, false);
		bg.tiledSprite = Add<SpriteRenderer>("Waves", bg.transform, false);
		bg.cameraColorToController = colorTo;

		// Field: gates, coins, spawn points.
		GatesController gatesUp = Field<GatesController>("GatesUp", "Gates", 0f, 4.2f, 3f, 0.4f);
		gatesUp.gatesSide = GatesController.GatesSide.Up;
		GatesController gatesDown = Field<GatesController>("GatesDown", "Gates", 0f, -4.2f, 3f, 0.4f);
		gatesDown.gatesSide = GatesController.GatesSide.Down;
		CoinController coinUp = Field<CoinController>("CoinUp", "Coin", 0f, 3.4f, 0.5f, 0.5f);
		CoinController coinDown = Field<CoinController>("CoinDown", "Coin", 0f, -3.4f, 0.5f, 0.5f);

		Transform spawnPoints = Obj("SpawnPoints").transform;
		// Four points at the corners of a 7 by 5 box around the origin, all under SpawnPoints,
		// which GameManager also gets as a container.
		Transform upLeft = Point("UpLeft", spawnPoints, -3.5f, 2.5f);
		Transform upRight = Point("UpRight", spawnPoints, 3.5f, 2.5f);
		Transform downLeft = Point("DownLeft", spawnPoints, -3.5f, -2.5f);
		Transform downRight = Point("DownRight", spawnPoints, 3.5f, -2.5f);

		// The runner.
		CharController runner = Field<CharController>("Char", "Player", 0f, -2f, 0.5f, 0.5f);
		runner.shadow = Obj("Shadow", runner.transform);
		runner.bubbles = Obj("Bubbles", runner.transform).AddComponent<ParticleSystem>();
		runner.shield = Obj("Shield", runner.transform, active: false);
		runner.bubbleBlastPrefab = Effect("BubbleBlast", 0.5f);
		// A separate root object, so moving the runner does not move its recorded start.
		runner.startPosition = Point("CharStart", null, 0f, -2f);
		Set(runner, "_anim", runner.GetComponent<Animator>());
		Set(runner, "_spr", runner.GetComponent<SpriteRenderer>());

		// The game manager.
		GameManager gm = Add<GameManager>("GameManager", null, false);
		gm.coinUpController = coinUp;
		gm.coinDownController = coinDown;
		gm.coinUpSpriteRend = coinUp.GetComponent<SpriteRenderer>();
		gm.coinDownSpriteRend = coinDown.GetComponent<SpriteRenderer>();
		gm.charController = runner;
		gm.gatesUp = gatesUp;
		gm.gatesDown = gatesDown;
		gm.cameraAnimator = cameraAnimator;
		// truckPrefabs holds the two shark prefabs made by Shark.
		gm.truckPrefabs = new[] { Shark("Shark1"), Shark("Shark2") };
		gm.bangPrefab = Effect("Bang", 0.76f);
		gm.sonarEffectPrefab = Effect("SonarEffect", 1f);
		gm.upLeftSpawnPoint = upLeft;
		gm.upRightSpawnPoint = upRight;
		gm.downLeftSpawnPoint = downLeft;
		gm.downRightSpawnPoint = downRight;
		Set(gm, "_spawnPointsContainer", spawnPoints);

		// The UI.
		GameObject uiObj = Obj("UIManager", ui: true);
		Transform ui = uiObj.transform;
		UIManager um = uiObj.AddComponent<UIManager>();
		uiObj.AddComponent<NativeShare>();
		gm.uiManager = um;
		um.gameManager = gm;
		um.bgController = bg;
		// Status and ReviveScreenSwitch read this animator's State; with no clips, State 3 alone
		// decides whether the revive node shows.
		um.uiAnimator = uiObj.AddComponent<Animator>();
		um.logo = Obj("Logo", ui, true);
		um.logo.AddComponent<Animator>();
		um.logo.AddComponent<PlaySound>();
		Set(um, "_icon", new Texture2D(64, 64));

		um.settingsCanvas = Obj("SettingsCanvas", ui, true, false);
		um.soundSettingsIcon = Add<Image>("SoundIcon", um.settingsCanvas.transform);
		um.musicSettingsIcon = Add<Image>("MusicIcon", um.settingsCanvas.transform);
		um.recSettingsIcon = Add<Image>("RecIcon", um.settingsCanvas.transform);
		um.soundEnabledIcon = Blank("SoundOn");
		um.soundDisabledIcon = Blank("SoundOff");
		um.musicEnabledIcon = Blank("MusicOn");
		um.musicDisabledIcon = Blank("MusicOff");
		um.recEnabledIcon = Blank("RecOn");
		um.recDisabledIcon = Blank("RecOff");

		um.totalCoinsText = Label("TotalCoins", ui);
		um.currentScoreHUDText = Label("HUDScore", ui, "0");
		um.currentScoreHUDText.gameObject.AddComponent<OneTimeScaler>();
		um.totalScoreHUDText = Label("HUDCoins", ui, "0");

		// Power buttons and their description canvas.
		um.powerButtons = new PowerButtonController[3];
		um.powerupIcons = new GameObject[3];
		// One button per power, its index cast to Constants.PowerupIndexes; whoToNotify is empty,
		// and each power's icon object starts hidden.
		for (int i = 0; i < 3; i++)
		{
			PowerButtonController pbc = Add<PowerButtonController>("PowerButton" + i, ui);
			pbc.buttonIndex = (Constants.PowerupIndexes)i;
			pbc.timerBG = Obj("TimerBG", pbc.transform, true);
			pbc.timerText = Label("Timer", pbc.timerBG.transform);
			pbc.kolvoText = Label("Count", pbc.transform);
			pbc.checkedImage = Obj("Checked", pbc.transform, true, false);
			pbc.whoToNotify = new GameObject[0];
			um.powerButtons[i] = pbc;
			um.powerupIcons[i] = Obj("PowerIcon" + i, ui, true, false);
		}
		um.powerDescCanvas = Obj("PowerDescCanvas", ui, true, false);
		PowerDescController pdc = um.powerDescCanvas.AddComponent<PowerDescController>();
		um.powerDescCanvas.AddComponent<Animator>();
		Transform pd = um.powerDescCanvas.transform;
		pdc.powerDescriptionText = Label("Description", pd);
		pdc.speedupPriceText = Label("RefillPrice", pd);
		pdc.powerName = Label("Name", pd);
		pdc.iconPic = Add<Image>("Icon", pd);
		pdc.powersNumberText = Label("Powers", pd);
		pdc.timerText = Label("Timer", pd);

		// Sonar indicator.
		um.sonarIndicator = Obj("SonarIndicator", ui, true, false);
		SonarController sonar = um.sonarIndicator.AddComponent<SonarController>();
		sonar.sonarImage = Add<Image>("SonarFill", um.sonarIndicator.transform);
		// The event is created here and tied to GameManager.NeedToSonar, the link a scene file
		// would hold.
		sonar.OnNeedToSonar = new UnityEngine.Events.UnityEvent();
		sonar.OnNeedToSonar.AddListener(gm.NeedToSonar);

		// End game node.
		um.endGameNodeScoreText = Label("EndScore", ui);
		um.endGameNodeBestScoreText = Label("EndBestScore", ui);
		um.earnForVideoPriceText = Tmp("EarnText", ui);
		um.earnButton = Obj("EarnButton", ui, true);
		um.newBest = Obj("NewBest", ui, true, false);

		// Revive node.
		ReviveController rc = Add<ReviveController>("ReviveController", ui, true, false);
		ReviveScreenSwitch revive = uiObj.AddComponent<ReviveScreenSwitch>();
		revive.uiAnimator = um.uiAnimator;
		revive.reviveNode = rc.gameObject;
		um.reviveController = rc;
		rc.uiManager = um;
		rc.watchADButton = Add<Button>("WatchAdButton", rc.transform);
		rc.payCoinsButton = Add<Button>("PayCoinsButton", rc.transform);
		rc.bgPic = Obj("ReviveBG", rc.transform, true).GetComponent<RectTransform>();
		rc.reviveNumberText = Tmp("ReviveNumber", rc.transform);
		rc.reviveCaption = Obj("ReviveCaption", rc.transform, true);
		rc.gameoverCaption = Obj("GameOverCaption", rc.transform, true, false);
		rc.payCoinsCostText = Label("PayCoinsCost", rc.transform);
		rc.containerRT = Obj("ReviveContainer", rc.transform, true).GetComponent<RectTransform>();

		// Shop node.
		Transform shop = Obj("Shop", ui, true).transform;
		um.charShopName = Label("CharName", shop);
		um.selectButton = Obj("SelectButton", shop, true);
		um.selectedButton = Obj("SelectedButton", shop, true);
		um.buyCoinsButton = Obj("BuyCoinsButton", shop, true);
		um.buyInAppButton = Obj("BuyInAppButton", shop, true);
		um.likeButton = Obj("LikeButton", shop, true);
		um.buyCoinsPriceText = Label("BuyCoinsPrice", um.buyCoinsButton.transform);
		um.buyInAppPriceText = Label("BuyInAppPrice", um.buyInAppButton.transform);
		um.unlockAllShopButton = Obj("UnlockAllButton", shop, true);
		um.unlockAllShopButtonPriceText = Label("UnlockAllPrice", um.unlockAllShopButton.transform);

		GameObject canvas = Obj("ShopCanvas", shop, true);
		CanvasScaler cs = canvas.AddComponent<CanvasScaler>();
		// Sized to the screen once, at build time.
		canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		GameObject scrollObj = Obj("ScrollController", canvas.transform, true);
		// Scroll changes reach ScrollController.OnValueChanged; Program.Swipe finds this object by
		// the name "ScrollController", so renaming it breaks the scroll command.
		ScrollRect scroll = scrollObj.AddComponent<ScrollRect>();
		ScrollController sc = scrollObj.AddComponent<ScrollController>();
		scroll.onValueChanged.AddListener(sc.OnValueChanged);
		um.charScrollController = sc;
		sc.cs = cs;
		sc.charWidth = 200f;
		GameObject content = Obj("Content", scrollObj.transform, true);
		sc.contentNodeLayout = content.AddComponent<HorizontalLayoutGroup>();
		sc.contentNodeLayout.spacing = 40f;
		sc.contentNodeTransform = content.GetComponent<RectTransform>();
		// One image per character, named by ScrollController's container name plus the index and
		// kept in chars order, so list items and chars line up by position.
		for (int i = 0; i < sp.chars.Length; i++)
			Add<Image>(sc.charObjectsContainerName + i, content.transform).sprite = sp.chars[i].bigSprite;
		sc.bigCharPicImage = Add<Image>("BigCharPic", shop);
		sc.bigCharPicAnim = sc.bigCharPicImage.gameObject.AddComponent<Animator>();
		sc.bwMaterial = new Material("BlackAndWhite");

		// Coin store.
		um.IAPCanvas = Obj("IAPCanvas", ui, true, false);
		Transform store = um.IAPCanvas.transform;
		um.coins1NumberOfCoins = Tmp("Coins1", store);
		um.coins2NumberOfCoins = Tmp("Coins2", store);
		um.coins3NumberOfCoins = Tmp("Coins3", store);
		um.coins1Price = Tmp("Coins1Price", store);
		um.coins2Price = Tmp("Coins2Price", store);
		um.coins3Price = Tmp("Coins3Price", store);
		um.unlockAllPrice = Tmp("UnlockAllIapPrice", store);
		um.unlockAllIapBlock = Obj("UnlockAllBlock", store, true);
		um.unlockAllLine = Obj("UnlockAllLine", store, true);
		um.restoreButton = Obj("RestoreButton", store, true);
		um.connectingCanvas = Obj("ConnectingCanvas", ui, true, false);
	}

	private static Transform Point(string name, Transform parent, float x, float y)
	{
		Transform t = Obj(name, parent).transform;
		// Set after parenting, so the point sits at world x,y wherever its parent is.
		t.position = new Vector3(x, y, 0f);
		return t;
	}

	// An object in the field with a sprite and a trigger box of the same size.
	private static T Field<T>(string name, string tag, float x, float y, float width, float height) where T : Component
	{
		GameObject go = Obj(name, tag: tag);
		go.transform.position = new Vector3(x, y, 0f);
		go.AddComponent<SpriteRenderer>().sprite = Blank(name, width, height);
		go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		go.AddComponent<Animator>();
		// Returns the component T rather than the object; callers reach the sprite renderer and
		// Animator with GetComponent, as BuildGame does for the coins and the runner.
		return go.AddComponent<T>();
	}

	private static GameObject Shark(string name)
	{
		GameObject go = Host.Prefab(name);
		go.tag = Constants.kSharkTag;
		go.AddComponent<SpriteRenderer>().sprite = Blank(name, 1f, 0.4f);
		// The box, 0.9 by 0.35, is a little smaller than the 1 by 0.4 sprite, unlike Field
		// objects, whose box matches the sprite.
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.35f);
		go.AddComponent<Animator>();
		go.AddComponent<EnemyController>();
		Obj("BubblesPart", go.transform).AddComponent<ParticleSystem>();
		Obj("BigSmokeParticle", go.transform).AddComponent<ParticleSystem>();
		return go;
	}

	private static GameObject Effect(string name, float lifetime)
	{
		GameObject go = Host.Prefab(name);
		// The lifetime is passed straight to DestroyOverTime, for example 0.76 for Bang.
		go.AddComponent<DestroyOverTime>().time = lifetime;
		return go;
	}

	/// <summary>
	/// One line: game state, UI screen, HUD score and coins, best score, character and open canvases.
	/// </summary>
	public static string Status()
	{
		StatePersister sp = Toolbox.Instance.statePersister;
		UIManager um = UnityEngine.Object.FindObjectOfType<UIManager>();
		// Before the game scene is built there is no UIManager, so only the game state is shown,
		// marked as loading.
		if (um == null) return "state=" + sp.gameState + " (loading)";
		// Each open canvas adds a leading space and Trim drops the first one, so with settings and
		// iap open the line ends "open=[settings iap]".
		string open = "";
		if (um.settingsCanvas.activeSelf) open += " settings";
		if (um.IAPCanvas.activeSelf) open += " iap";
		if (um.powerDescCanvas.activeSelf) open += " powerdesc";
		if (um.connectingCanvas.activeSelf) open += " connecting";
		return "state=" + sp.gameState + " ui=" + um.uiAnimator.GetInteger("State") + " shop=" + um.uiAnimator.GetBool("ShowShop")
			+ " score=" + um.currentScoreHUDText.text + " coins=" + um.totalScoreHUDText.text + " best=" + sp.BestScore
			+ " char=" + sp.chars[sp.CurrentCharIndex].name + " open=[" + open.Trim() + "]";
	}
}
