/*
 * Keeps a Parse session alive across scenes and records purchases and pay state on the logged-in
 * user. Login happens either anonymously, with the device identifier as username, or with Facebook
 * credentials. Each login coroutine retries after the persister's ConnectTimeout until its flags
 * say it is finished. The flags _loggedAsAnon, _loggedAsFB and _tryingToLoginWithFB are shared by
 * both login loops: starting a Facebook login logs out the anonymous user and also stops the
 * anonymous loop at its next check. After a successful login, a config fetch coroutine starts, and
 * it keeps retrying until the server config arrives.
 */
using System;
using Facebook.Unity;

using UnityEngine;
using UnityEngine.SceneManagement;

using Parse;

using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

public class ParseManager : MonoBehaviour
{
	// ------------------------------------
	// ---------- LABELS ------------------
	// ------------------------------------

	#region Labels

	private const string kPushTokenParseKey = "PushToken";
	private const string kOneSignalUserIDParseKey = "OneSignalUserID";
	private const string kIfvParseKey = "Ifv";
	private const string kDeviceParseKey = "Device";
	/// <summary>
	/// User field that holds one of the three pay-state values below. RegisterPurchase writes
	/// Paying only when the field is absent, while RegisterPirate always overwrites it.
	/// </summary>
	private const string kPayStateParseKey = "UserPayState";
	private const string kPurchasesParseKey = "Purchases";

	private const string kPayStatePaying = "Paying";
	private const string kPayStateNotPaying = "NotPaying";
	private const string kPayStatePirate = "Pirate";

	#endregion

	// ------------------------------------
	// ---------- TEMP VARS ---------------
	// ------------------------------------

	#region Temp vars

	[HideInInspector]	
	public string userId = string.Empty;

	[HideInInspector]
	public string oneSignalUserID;
	[HideInInspector]
	public string oneSignalPushToken;


	// ------------------------------------
	// ---------- PUBLIC VARS -------------
	// ------------------------------------

	// if we need special critical login
	public bool anonLoginAtStart = false;

	public bool LoggedAsFB => _loggedAsFB;
	public bool LoggedAsAnon => _loggedAsAnon;

	public bool GotProgress => _gotProgress;

	/// <summary>
	/// Set to the locally cached config in Awake, then replaced by the server result once a fetch
	/// succeeds, or reset to the cached config after a failed fetch.
	/// </summary>
	[HideInInspector]
	public ParseConfig config;

	// ------------------------------------
	// -------- PRIVATE VARS --------------
	// ------------------------------------

	// auth state
	private bool _loggedAsFB = false;
	private bool _loggedAsAnon = false;
	private bool _savingProgress = false;
	private bool _fetchingProgress = false;
	private bool _fetchingConfig = false;
	private bool _updatingFriendsData = false;
	private bool _updatingStatData = false;		
	/// <summary>
	/// True from LoginWithFacebookUser until the Facebook login succeeds or DisconnectFacebook
	/// runs. While it is true, the anonymous login loop stops at its next condition check.
	/// </summary>
	private bool _tryingToLoginWithFB = false;

	private string _fbID = string.Empty;

	private bool _gotProgress = false;
	private bool _gotConfing = false;

	/// <summary>
	/// Lets a purchase save wait one ConnectTimeout if another purchase object is still being
	/// saved.
	/// </summary>
	private bool _savingPurchaseObject = false;

	// local field for memmory cache
	private IEnumerable<ParseObject> _progressObjectsCache;
	private IEnumerable<ParseUser> _fbRegisteredUsersCache;

	#endregion

	// ------------------------------------
	// ----------- METHODS ----------------
	// ------------------------------------

	#region unity methods

	void Awake()
	{
		// Persist between scenes
		DontDestroyOnLoad(gameObject);

		// Singleton references
		Singleton<Toolbox>.Instance.parseManager = this;

		// config
		config = ParseConfig.CurrentConfig;

	}

	/// <summary>
	/// Start runs after Awake, so the singleton registration and the config are already in place
	/// before any anonymous login begins.
	/// </summary>
	void Start()
	{
		// at start we can sign up as anmon user
		if (anonLoginAtStart == true)
		{
			LoginAsAnonUser();
		}

	}


	// ----- Payer states ------

	public void RegisterPirate()
	{
		ParseUser user = ParseUser.CurrentUser;

		if (user != null)
		{
			// Overwrites any earlier state, including Paying. The save task is started but not
			// awaited here, so its outcome is not observed.
			user[kPayStateParseKey] = kPayStatePirate;
			user.SaveAsync();
		}
	}		

	#endregion

	/// <summary>
	/// Only resets local flags; the Parse user is not logged out. Clearing _tryingToLoginWithFB
	/// ends a running Facebook retry loop at its next check.
	/// </summary>
	public void DisconnectFacebook()
	{
		_gotProgress = false;
		_loggedAsFB = false;
		_tryingToLoginWithFB = false;
	}

	// ------------------------------------
	// ------------- NEW METHODS ----------
	// ------------------------------------


	// ----- PARSE CONFIG -------

	public void UpdateParseConfigFromServer()
	{
		// Guards against starting a second fetch coroutine. The call is silently ignored if no
		// login has succeeded yet.
		if (_fetchingConfig != true)
		{
			if (LoggedAsAnon == true || LoggedAsFB == true)
			{
				_fetchingConfig = true;

				MyDebug.LogGreen("PM: Trying to fetch config");
				StartCoroutine(FetchParseConfigRoutine());
			}
		}
	}

	// ------ USER LOGINING -------
		
	public void LoginWithFacebookUser(string fbID, string accessToken)
	{

		// Logs out the anonymous session so that the Facebook user replaces it. The logout task is
		// not awaited.
		if (LoggedAsAnon == true)
		{
			MyDebug.LogGreen("PM: Already logged as Anonymous user - logging out");
			ParseUser.LogOutAsync();
			_loggedAsAnon = false;
		}

		_fbID = fbID;
		// Set before the coroutine starts, so an anonymous login loop that is running will not
		// begin another attempt.
		_tryingToLoginWithFB = true;

		StartCoroutine(LoginWithFacebookUserRoutine(fbID, accessToken));

	}

	public void LoginAsAnonUser()
	{
		MyDebug.LogGreen("PM: Trying to login anonymously");
		StartCoroutine(LoginAsAnonUserRoutine());
	}		

	// ------ PAYING -------

	// Pay utils, payer state, etc.

	public void RegisterPurchase(float sum, string code, string inappid, int checkStrength, int coinsBeforeBuy)
	{
		ParseUser user = ParseUser.CurrentUser;

		if (user != null)
		{
			string gameVersion = Application.version;

			// A user already marked Pirate or Paying keeps that value. The change reaches the
			// server through the user save in SavePurchaseObjectToUser.
			if (user.ContainsKey(kPayStateParseKey) == false)
			{
				user[kPayStateParseKey] = kPayStatePaying;
			}

			ParseObject purchaseObject = new ParseObject(kPurchasesParseKey);

			purchaseObject["sum"] = sum;
			purchaseObject["currency"] = code;
			purchaseObject["inappid"] = inappid;
			purchaseObject["OS"] = SystemInfo.operatingSystem;
			// Stores the user's ObjectId as a plain string. The link in the other direction is
			// made after saving, when the object is added to the user's Purchases list.
			purchaseObject["user"] = user.ObjectId;
			// Device local time, not server time.
			purchaseObject["localdate"] = DateTime.Now;
			purchaseObject["checklevel"] = checkStrength;
			purchaseObject["coins"] = coinsBeforeBuy;
			purchaseObject["ver"] = gameVersion;

			StartCoroutine(SavePurchaseObjectToUser(user, purchaseObject));
		}
	}

	// ----- USER ID -------

	public string GetParseUserId()
	{
		// there is no manipulation with parse user id, just read from Parse
		if (_loggedAsAnon == true || _loggedAsFB == true)
		{
			ParseUser user = ParseUser.CurrentUser;
			// Reads CurrentUser on every call. Returns an empty string when neither login flag is
			// set.
			return user.ObjectId;
		}

		return string.Empty;

	}		

	// ------------------------------------
	// ----------- ROUTINES ---------------
	// ------------------------------------

	// User
	private IEnumerator SavePurchaseObjectToUser(ParseUser user, ParseObject purchaseObject)
	{
		// checking if other Purchase object is saving
		if (_savingPurchaseObject == true)
		{
			// wait a little while other Purchanse object is saving
			yield return new WaitForSeconds(Singleton<Toolbox>.Instance.statePersister.ConnectTimeout);
		}

		// do saving own Purchase object
		_savingPurchaseObject = true;
		// The wait above happens at most once, and the flag is then taken without checking it
		// again.
		Task pObjSaveTask = purchaseObject.SaveAsync();
		yield return new WaitUntil(()=>pObjSaveTask.IsCompleted);

		// Cleared as soon as the object save finishes, before the user save, so another purchase
		// can start saving while the user save is still in flight.
		_savingPurchaseObject = false;


		// purchase oobj is saved, save user 
		if (pObjSaveTask.IsFaulted == false)
		{
			MyDebug.LogGreen("PM: Purchase object saved "+purchaseObject.ObjectId);

			// add created object to user list
			user.AddToList(kPurchasesParseKey, purchaseObject);

			// Runs only after the purchase object has been stored and has an ObjectId. This save
			// also sends the pay state set in RegisterPurchase.
			Task userWithPurchaseSaved = user.SaveAsync();
			yield return new WaitUntil(()=>userWithPurchaseSaved.IsCompleted);

			if (userWithPurchaseSaved.IsFaulted == false)
			{
				MyDebug.LogGreen("PM: User with purchase saved");
			}
			else
			{
				MyDebug.LogGreen("PM: User with purchase save error");
			}
		}
		else
		{
			MyDebug.LogGreen("PM: Purchase object not saved " + pObjSaveTask.Exception.InnerExceptions[0].Message);
		}

	}


	// Config
	private IEnumerator FetchParseConfigRoutine()
	{
		// Retries until a fetch succeeds. Even after a success, the loop waits one ConnectTimeout
		// before it sees the cleared flag and exits.
		while (_fetchingConfig == true)
		{

			Task<ParseConfig> t = ParseConfig.GetAsync();
			// Polls the task once per frame so the main thread is not blocked.
			while (t.IsCompleted == false)
			{
				yield return null;
			}

			if (t.IsFaulted == false)
			{
				_fetchingConfig = false;

				MyDebug.LogGreen("PM: Game config object loaded");

				config = t.Result;
				_gotConfing = true;
			}
			else
			{
				MyDebug.LogRed("PM: Game config object load error! ");
				config = ParseConfig.CurrentConfig;
			}

			yield return new WaitForSeconds(Singleton<Toolbox>.Instance.statePersister.ConnectTimeout);
		}

	}

	// Login

	private IEnumerator LoginAsAnonUserRoutine()
	{
		// Stops once either login succeeds or a Facebook login has begun. An attempt already in
		// progress still runs to its end.
		while (_loggedAsAnon == false && _loggedAsFB == false && _tryingToLoginWithFB == false)
		{
			MyDebug.LogGreen("PM: Starting login async task");

			// Tries to log in first and signs up only on failure. On the first run on a device,
			// the path is: login fails, then sign-up, then a second login.
			Task<ParseUser> loginTask = ParseUser.LogInAsync(GetAnonUserName(), "ANON_PASSWORD_PLACEHOLDER");
			while (loginTask.IsCompleted == false)
			{
				yield return null;
			}

			MyDebug.LogGreen("PM: Ended login async task");

			if (loginTask != null && loginTask.IsFaulted == false)
			{
				MyDebug.LogGreen("PM: Logged as Anonymous user");

				_loggedAsAnon = true;
				userId = ParseUser.CurrentUser.ObjectId;
			}
			else
			{
				MyDebug.LogGreen("PM: Canonnot login with Anonymous user, trying SignUp"); 

				var user = new ParseUser()
				{
					Username = GetAnonUserName(),
					Password = "ANON_PASSWORD_PLACEHOLDER"
				};

				Task signUpTask = user.SignUpAsync();
				while (signUpTask.IsCompleted == false)
				{
					yield return null;
				}

				if (signUpTask.IsFaulted!=true)
				{
					MyDebug.LogGreen("PM: Signed up as Anonymous user");

					// A fresh login is done after sign-up, and only its success sets
					// _loggedAsAnon.
					Task<ParseUser> loginTask2 = ParseUser.LogInAsync(GetAnonUserName(), "ANON_PASSWORD_PLACEHOLDER");
					while (loginTask2.IsCompleted == false)
					{
						yield return null;
					}

					if (loginTask2.IsFaulted == false)
					{
						MyDebug.LogGreen("PM: Logged as Anonymous user after signup");

						_loggedAsAnon = true;
						userId = ParseUser.CurrentUser.ObjectId;
					}
					else
					{
						Debug.Log("PM: Cannot login with Anonymous user after signup,- "+loginTask2.Exception);
					}
				}
				else
				{
					Debug.Log("PM: Cannot sign up with Anonymous user - "+signUpTask.Exception);
				}

			}


			if (_loggedAsAnon != true && _loggedAsFB != true) 
			{
				MyDebug.LogGreen("PM: Cant login as anonimous, will retry in 10 sec");
				// The retry delay is the persister's ConnectTimeout.
				yield return new WaitForSeconds(Singleton<Toolbox>.Instance.statePersister.ConnectTimeout);
			}
		}

		// If the loop ended because a Facebook login started, the Facebook routine requests the
		// config instead.
		if (_loggedAsAnon == true)
		{
			//User object is created, update config
			UpdateParseConfigFromServer();
		}

	}		

	private IEnumerator LoginWithFacebookUserRoutine(string fbID, string accessToken)
	{

		// Repeats until the login succeeds or DisconnectFacebook clears _tryingToLoginWithFB.
		while (_loggedAsFB == false && _tryingToLoginWithFB == true) 
		{
			// Passes an access-token expiry of seven days from now.
			Task<ParseUser> loginTask = ParseFacebookUtils.LogInAsync(fbID, accessToken, DateTime.Now.AddDays(7));
			yield return new WaitUntil( ()=> loginTask.IsCompleted );


			if (loginTask.IsFaulted == false)
			{
				MyDebug.LogGreen("PM: Logged in with FB");

				// User is logging in
				_loggedAsFB = true;

				// Setting flags
				userId = ParseUser.CurrentUser.ObjectId;
				_tryingToLoginWithFB = false;

				ParseUser user = loginTask.Result;
				// Whether FBID is present only changes which message is logged.
				if (user.ContainsKey("FBID"))
				{
					MyDebug.LogGreen("PM: Existing FB user detected");
				}
				else
				{
					MyDebug.LogGreen("PM: New FB user created");
				}


			} 
			else 
			{
				// Error
				ParseException error = (ParseException)loginTask.Exception.InnerExceptions[0];
				MyDebug.LogGreen("PM: FB login error: " + error.Message+" code:"+error.Code);
			}


			if (_loggedAsFB != true && _tryingToLoginWithFB == true)
			{
				MyDebug.LogGreen("PM: Cant login as FB, will retry in 10 sec");
				yield return new WaitForSeconds(Singleton<Toolbox>.Instance.statePersister.ConnectTimeout);
			}

		}		


		yield return null;

		//User object is created, update config
		if (_gotConfing == false)
		{
			UpdateParseConfigFromServer();
		}

	}

	// Additional methods

	private string GetAnonUserName()
	{
		// The device identifier is both the username for the anonymous account and the reason a
		// device always maps to the same account.
		return SystemInfo.deviceUniqueIdentifier;
	}		

}
