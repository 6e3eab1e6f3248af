/*
 * Holds enums and constants shared across the game: round states, character types, character
 * actions and powerup indexes, plus string keys, most of them paired with a DefaultValue constant
 * of matching type.
 */
using UnityEngine;

public class Constants    
{
    /// <summary>
    /// GameStartScreen and GameDead are the states from which a round may start.
    /// </summary>
    public enum GameState
    {

        /// <summary>
        /// GameManager's Update only handles input and spawning in this state.
        /// </summary>
        GameRunning,
        GameStartScreen,
        GameDead,
        GamePaused
    }

    /// <summary>
    /// Arrays can't be const, and readonly only fixes the reference; the elements can still be
    /// changed.
    /// </summary>
    public static readonly int[] kShopValuesDefaultValue = { 500, 1550, 2650 };

    public const string kParseAnonPass = "PARSE_ANON_PASSWORD";
    public const string kSharkTag = "Shark";
    public const string kCharNumber = "CharNumber";
    public const string kCharAction = "CharAction";

    public const string kGatesTouchUpAction = "TouchUp";
    public const string kGatesTouchDownAction = "TouchDown";

    public const string kCoinUpAction = "Up";
    public const string kCoinDownAction = "Down";

    public const string kCoinCatchedAction = "Catch";
    public const string kCoinDoubleAction = "Double";

    public const string kConnectTimeoutParseKey = "ConnectTimeout";
    public const float kConnectTimeoutDefaultValue = 8f;

    public const string kShareStringParseKey = "ShareString";


    /// <summary>
    /// {0} is a string.Format placeholder for the score.
    /// </summary>
    public const string EN_epShareText = "I've got {0} score in Splish Splash Pong! #splishsplashpong #ralnolor";

    public const string kShareStringDefaultValue = "I've got {0} score in Splish Splash Pong, can you beat it? #splishsplashpong #ralnolor";

	public const string kShareURLParseKeyIOS = "ShareURLIOS";
	public const string kShareURLParseKeyAndroid = "ShareURLAndroid";


	public const string kShareURLDefaultValueIOS = "";
	public const string kShareURLDefaultValueAndroid = "";

    public const string kLogPurchaseFactorParseKey = "LogPurchaseFactor";
    public const float kLogPurchaseFactorDefaultValue = 0.7f;

    public const string kIAPCheckStrengthParseKey = "IAPCheckStrength";
    public const int kIAPCheckStrengthDefaultValue = 2;

    public const string kFollowUsURLParseKey = "FollowUsURL";
    public const string kFollowUsURLDefaultValue = "https://www.facebook.com/Ralnolor/";

    public const string kCoinsToReviveStartValueParseKey = "CoinsToReviveStartValue";
    public const int kCoinsToReviveStartValueDefaultValue = 50;

    public const string kCoinsForVideoParseKey = "CoinsForVideo";
    public const int kCoinsForVideoDefaultValue = 50;

    public const string kLowPriceTierParseKey = "LowPriceTier";
    public const int kLowPriceTierDefaultValue = 100;

    public const string kHighPriceTierParseKey = "HighPriceTier";
    public const int kHighPriceTierDefaultValue = 250;

    public const string kCoinsToReviveMultiplierParseKey="CoinsToReviveMultiplier";
    public const float kCoinsToReviveMultiplierDefaultValue = 2.0f;

    public const string kShopValuesParseKey = "ShopValues";
    
    
    
    
    
    /// <summary>
    /// GameManager casts a stored integer to this enum, so the explicit numbers must stay as they
    /// are.
    /// </summary>
    public enum CharTypes
    {
        Postman = 0, 
        Ginger = 1, 
        Bandit = 2, 
        Basketball = 3, 
        DJ = 4,
        Firefighter = 5, 
        Idol = 6, 
        Pharaon = 7, 
        Pirat = 8, 
        Soldier = 9
    }
    
    public enum CharAction
    {
        RunDown = -1,
        Idle = 0,
        RunUp = 1
    }

    /// <summary>
    /// GameManager casts these to int to index powerupsManager.activePowerups, so they must match
    /// that array's order.
    /// </summary>
    public enum PowerupIndexes
    {

        Shield = 0,
        DoubleCoins = 1,
        Shockwave = 2
    }
}
