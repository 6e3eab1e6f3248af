/*
 * Keeps the game's shared state: the current game state, the inspector-filled characters and
 * colors, progress and settings saved through SecurePlayerPrefs, and values from the Parse config.
 * Awake puts the instance into Toolbox and keeps it through scene loads, which is how other code
 * reaches it. Each saved setter writes and saves at once; each remote getter looks its key up on
 * every read.
 */
using System;
using SecPlayerPrefs;
using UnityEngine;

/// <summary>
/// Keeps the game state, the characters and the saved settings and progress, and reads the remote
/// values from the Parse config, each falling back to its default in Constants.
/// </summary>
public class StatePersister : MonoBehaviour
{
	/// <summary>
	/// OpenCharByInAppIndex accepts ForInApp and ForCoinsAndInApp characters, and OpenCharsForLike
	/// only ForLike ones.
	/// </summary>
	public enum HowToGet
	{
		ForCoins,
		ForCoinsAndInApp,
		ForInApp,
		ForLike
	}

	public enum PriceTier
	{
		LowPrice,
		HighPrice
	}

	/// <summary>
	/// Serializable so the character array can be filled in the inspector; inAppIndex is matched
	/// only for in-app characters.
	/// </summary>
	[Serializable]
	public class CharInfo
	{
		public string name;
		public HowToGet howToGet;
		public PriceTier priceTier;
		public int inAppIndex;
		public Sprite bigSprite;
		public InAudioNode soundNode;
	}

	[HideInInspector]
	public Constants.GameState gameState = Constants.GameState.GameStartScreen;

	public CharInfo[] chars;

	[Header("Colors")]
	public Color[] waterColors;
	public Color[] waveColors;

	/// <summary>
	/// The opened flag is stored under this prefix plus the character's name, so renaming a
	/// character loses its opened state.
	/// </summary>
	private const string kOpenedCharPrefix = "CharOpened_";

	void Awake()
	{
		Singleton<Toolbox>.Instance.statePersister = this;
		DontDestroyOnLoad(gameObject);
	}

	#region Saved values

	/// <summary>
	/// Getters read storage on every access and setters save at once, so no cached copy can fall
	/// out of step with what is saved.
	/// </summary>
	public int TotalCoins { get { return SecurePlayerPrefs.GetInt("TotalCoins"); } set { SaveInt("TotalCoins", value); } }
	public int BestScore { get { return SecurePlayerPrefs.GetInt("BestScore"); } set { SaveInt("BestScore", value); } }
	public int CurrentCharIndex { get { return SecurePlayerPrefs.GetInt("CurrentCharIndex"); } set { SaveInt("CurrentCharIndex", value); } }
	/// <summary>
	/// Sound, music and popup ads count as on until a value is saved.
	/// </summary>
	public bool SoundEnabled { get { return SecurePlayerPrefs.GetBool("SoundEnabled", true); } set { SaveBool("SoundEnabled", value); } }
	public bool MusicEnabled { get { return SecurePlayerPrefs.GetBool("MusicEnabled", true); } set { SaveBool("MusicEnabled", value); } }
	public bool AllCharsUnlocked { get { return SecurePlayerPrefs.GetBool("AllCharsUnlocked"); } set { SaveBool("AllCharsUnlocked", value); } }
	public bool PopupAdsEnabled { get { return SecurePlayerPrefs.GetBool("PopupAdsEnabled", true); } set { SaveBool("PopupAdsEnabled", value); } }
	/// <summary>
	/// Read-only here: nothing in this class sets it.
	/// </summary>
	public bool DoubleCoinsEnabled { get { return SecurePlayerPrefs.GetBool("DoubleCoinsEnabled"); } }

	/// <summary>
	/// The first character is the starting one and counts as opened.
	/// </summary>
	public bool IfCharOpened(string charName)
	{
		// Checked by name, so the first character in chars is open without any saved key.
		return chars[0].name == charName || SecurePlayerPrefs.GetBool(kOpenedCharPrefix + charName);
	}

	public void OpenChar(string charName)
	{
		SaveBool(kOpenedCharPrefix + charName, true);
	}

	public void OpenCharByInAppIndex(int inAppIndex)
	{
		// Every match is opened, so characters sharing one index open together; ForCoins and
		// ForLike characters never match, whatever their inAppIndex.
		foreach (CharInfo ch in chars)
		{
			if ((ch.howToGet == HowToGet.ForInApp || ch.howToGet == HowToGet.ForCoinsAndInApp) && ch.inAppIndex == inAppIndex)
			{
				OpenChar(ch.name);
			}
		}
	}

	public void OpenCharsForLike()
	{
		foreach (CharInfo ch in chars)
		{
			if (ch.howToGet == HowToGet.ForLike)
			{
				OpenChar(ch.name);
			}
		}
	}

	private void SaveInt(string key, int value)
	{
		// Save follows every set, so each saved setter and OpenChar write through at once.
		SecurePlayerPrefs.SetInt(key, value);
		SecurePlayerPrefs.Save();
	}

	private void SaveBool(string key, bool value)
	{
		SecurePlayerPrefs.SetBool(key, value);
		SecurePlayerPrefs.Save();
	}

	#endregion

	#region Remote values

	public float ConnectTimeout { get { return Remote(Constants.kConnectTimeoutParseKey, Constants.kConnectTimeoutDefaultValue); } }
	public string ShareString { get { return Remote(Constants.kShareStringParseKey, Constants.kShareStringDefaultValue); } }
	public string ShareURL { get { return Remote(Constants.kShareURLParseKeyAndroid, Constants.kShareURLDefaultValueAndroid); } }
	public float LogPurchaseFactor { get { return Remote(Constants.kLogPurchaseFactorParseKey, Constants.kLogPurchaseFactorDefaultValue); } }
	public int IAPCheckStrength { get { return Remote(Constants.kIAPCheckStrengthParseKey, Constants.kIAPCheckStrengthDefaultValue); } }
	public string FBLikeURL { get { return Remote(Constants.kFollowUsURLParseKey, Constants.kFollowUsURLDefaultValue); } }
	public int CoinsToReviveStartValue { get { return Remote(Constants.kCoinsToReviveStartValueParseKey, Constants.kCoinsToReviveStartValueDefaultValue); } }
	public int CoinsForVideo { get { return Remote(Constants.kCoinsForVideoParseKey, Constants.kCoinsForVideoDefaultValue); } }
	public int LowPriceTier { get { return Remote(Constants.kLowPriceTierParseKey, Constants.kLowPriceTierDefaultValue); } }
	public int HighPriceTier { get { return Remote(Constants.kHighPriceTierParseKey, Constants.kHighPriceTierDefaultValue); } }
	public int[] ShopValues { get { return Remote(Constants.kShopValuesParseKey, Constants.kShopValuesDefaultValue); } }

	private T Remote<T>(string key, T defaultValue)
	{
		// Toolbox.Instance makes a Toolbox if none exists, so this never fails; if ParseManager
		// has not registered, or has no config, every remote property returns its Constants
		// default.
		ParseManager pm = Singleton<Toolbox>.Instance.parseManager;
		T value;
		if (pm != null && pm.config != null && pm.config.TryGetValue(key, out value))
		{
			return value;
		}
		return defaultValue;
	}

	#endregion
}
