/*
 * Runs in-app purchases through Unity Purchasing. Start registers coin, character and unlock-all
 * products and initializes the store, which hands back the controller in OnInitialized. A Buy call
 * hides the screen, waits one frame and starts the purchase. ProcessPurchase passes each delivered
 * product to the verifier and returns Pending, so nothing is confirmed until a verifier callback
 * runs. Success confirms and grants the reward into the shared state persister, then logs
 * analytics. Failure confirms without granting, and a server error only unhides the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Class encapsulates IAP tools like Store and Purchase processing
/// </summary>
public class InAppManager : MonoBehaviour, IStoreListener
{
	#region interfaces implementation

	/// <summary>
	/// Called when store is initialized successfully
	/// </summary>
	/// <param name="controller"></param>
	/// <param name="extensions"></param>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// The controller and extensions kept here feed the price lookups, the Buy methods and
		// RestorePurchases; setting the flag is what lets the Buy methods stop returning early.
		_controller = controller;
		_extensions = extensions;
		_infoRecieved = true;

		MyDebug.Log("InAppManager: Init OK");

		IAppleExtensions appleEx = extensions.GetExtension<IAppleExtensions>();
		// The deferred-purchase listener only writes the product ID to the console; nothing else
		// in the manager reacts to deferred purchases.
		appleEx.RegisterPurchaseDeferredListener(product => { Console.WriteLine(product.definition.id);});


		_builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
	}
	/// <summary>
	/// Called when initialization was failed. Not thread than
	/// </summary>
	/// <param name="error"></param>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		MyDebug.Log("InAppManager: Initialization error!");
	}

	/// <summary>
	/// Called when Buy success. Will start verification (cheking or store receipt or staff)
	/// Not thread than
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		MyDebug.Log("InAppManager: Processing incoming purchase");

		var product = e.purchasedProduct;

		MyDebug.Log("InAppManager: Validating purchase, Starting server verifier");

		// Verification runs as a coroutine, so the success, fail or server-error callback usually
		// arrives after Pending has been returned. The persisted int is cast straight to the enum,
		// so 0 means DontVerify and 3 means ReceiptAndIDVerify.
		_verifier.VerifyPurchaseAndroidGoogle(product, OnVerifySuccess, OnVerifyFail, OnVerifyServerError, (InAppVerifier.VerificationStrenght)_sp.IAPCheckStrength);

		MyDebug.Log("InAppManager: Purchase pending for check");

		// Return a flag indicating wither this product has completely been
		// received, or if the application needs to be reminded of this
		// purchase at next app launch. Is useful when saving purchased
		// products to the cloud, and when that save is delayed.
		return PurchaseProcessingResult.Pending;
	}
	/// <summary>
	/// Called whan purchase failed for some reason
	/// May happen if IAP deffered by api
	/// </summary>
	/// <param name="i"></param>
	/// <param name="p"></param>
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		//Task success. Complete task
		if (p == PurchaseFailureReason.DuplicateTransaction)
		{
			// A duplicate transaction is sent through verification again, so it can still be
			// granted via OnVerifySuccess. The failure handling below also runs, unhiding the
			// screen and raising OnPurchaseFailedAction.
			MyDebug.Log("InAppManager: Duplicate transaction, starting server verifier");

			_verifier.VerifyPurchaseAndroidGoogle(i, OnVerifySuccess, OnVerifyFail, OnVerifyServerError, (InAppVerifier.VerificationStrenght)_sp.IAPCheckStrength);
		}

		MyDebug.Log("InAppManager: Error purchasing: " + p.ToString());

		NotifyIAPNeedToUnHideScreen();

		if (OnPurchaseFailedAction != null)
		{
			OnPurchaseFailedAction();
		}
	}

	#endregion

	#region InAppPurchaseActions

	//============IAP LOCK CALLBACKS(Thread safe)============
	public void OnVerifyFail(Product product)
	{
		// Confirming here closes the transaction even though nothing is granted, so the store
		// stops delivering it through ProcessPurchase.
		_controller.ConfirmPendingPurchase(product);

		//Send this shit to server
		Singleton<Toolbox>.Instance.parseManager.RegisterPirate();
		NotifyIAPNeedToUnHideScreen();
	}

	public void OnVerifySuccess(Product product)
	{
		// The confirm comes before the grant, so the store will not deliver this product again.
		_controller.ConfirmPendingPurchase(product);

		MyDebug.Log("InAppManager: Purchasing after validate");

		_lastProduct = product;
		BuyProductAfterPay(product);

		NotifyIAPNeedToUnHideScreen();
	}

	public void OnVerifyServerError(Product product)
	{
		// The purchase is left unconfirmed, so the store can deliver it again through
		// ProcessPurchase and verification can be retried.
		NotifyIAPNeedToUnHideScreen();
	}

	#endregion

	#region Events implementation

	/// <summary>
	/// UI subscribers use these events; each one is raised only after a null check, so having no
	/// subscribers is fine.
	/// </summary>
	public event Action OnNeedToHideScreen;
	public event Action OnNeedToUnHideScreen;
	public event Action OnBoughtUnlockAll;
	public event Action OnPurchaseFailedAction;
	public event Action OnCoinsAddedFromInApp;
	public event Action OnCharAddedFromInApp;
	#endregion

	#region Metodes(not thread safe)

	#region Info extraction

	float GetNumberPriceForProductID(string productID)
	{
		// Before the store is initialized the numeric price is 0.
		if(_controller != null)
		{
			return (float)_controller.products.WithID(productID).metadata.localizedPrice;
		}

		return 0;
	}

	/// <summary>
	/// Return price string by productID
	/// if cant, returns $
	/// </summary>
	/// <param name="productID"></param>
	/// <returns></returns>
	private string GetPriceForProductID(string productID)
	{
		if(_controller != null)
		{
			return _controller.products.WithID(productID).metadata.localizedPriceString;
		}

		return kDefaultPriceString;
	}

	public string GetPriceForCoinsInAppByIndex(int index)
	{
		// A product ID is the prefix with the number appended and no separator. Index 3 gives the
		// prefix followed by "3", which matches the numbering that BuildConfiguration registers.
		return GetPriceForProductID(kCoinsIAPProductIDPrefix + index);
	}

	public string GetPriceForCharInAppByIndex(int index)
	{
		return GetPriceForProductID(kCharIAPProductIDPrefix + index);
	}

	public string GetPriceForUnlockAllInApp()
	{
		return GetPriceForProductID(kUnlockAllProductID);
	}

	#endregion Info

	void BuyProductAfterPay(Product product)
	{
		_lastProduct = product;

		string ID = product.definition.id;

		// The ID is matched by Contains in the order coins, unlock-all, character. An ID that
		// matches none of them grants nothing but still reaches the logging below.
		if(ID.Contains(kCoinsIAPProductIDPrefix))
		{
			// Everything after the prefix is parsed as the index. For the prefix followed by "2",
			// index is 2 and ShopValues[1] is added, because coin products are numbered from 1.
			string index_str = ID.Substring(kCoinsIAPProductIDPrefix.Length, ID.Length - kCoinsIAPProductIDPrefix.Length);
			
			int index = int.Parse(index_str);

			// Every granted purchase, whatever its kind, turns popup ads off.
			_sp.PopupAdsEnabled = false;
			_sp.TotalCoins += _sp.ShopValues[index-1]; //0 isn't IAP

			if (OnCoinsAddedFromInApp != null)
			{
				OnCoinsAddedFromInApp();
			}
		}
		else if(ID.Contains(kUnlockAllProductID))
		{
			_sp.AllCharsUnlocked = true;
			_sp.PopupAdsEnabled = false;

			if (OnBoughtUnlockAll != null)
			{
				OnBoughtUnlockAll();
			}
		}
		else if(ID.Contains(kCharIAPProductIDPrefix))
		{
			string index_str = ID.Substring(kCharIAPProductIDPrefix.Length, ID.Length - kCharIAPProductIDPrefix.Length);
			int index = int.Parse(index_str);
			_sp.OpenCharByInAppIndex(index);
			_sp.PopupAdsEnabled = false;

			if (OnCharAddedFromInApp != null)
			{
				OnCharAddedFromInApp();
			}
		}

		// Analytics and server registration are skipped in debug builds.
		if(!Debug.isDebugBuild)
		{
			LogPurchase(product);
		}

        // RegisterPurchase also needs a verification strength above DontVerify, so purchases that
        // skipped verification are not registered.
        if (!Debug.isDebugBuild && _sp.IAPCheckStrength > (int)InAppVerifier.VerificationStrenght.DontVerify)
        {
            Singleton<Toolbox>.Instance.parseManager.RegisterPurchase((float)product.metadata.localizedPrice, 
                                                                            product.metadata.isoCurrencyCode, product.definition.id, _sp.IAPCheckStrength, _sp.TotalCoins);
        }
	}

	IEnumerator BuyItem(Product product)
	{
		NotifyIAPNeedToHideScreen();

		// The one-frame yield lets hide-screen subscribers take effect before the store purchase
		// flow starts.
		yield return null;

		_controller.InitiatePurchase(product);
	}


	private void BuildConfiguration()
	{
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Coin products are registered for 1 through ShopValues.Length inclusive, matching the
		// index-1 lookup in BuyProductAfterPay.
		for (int i = 1, iMax = _sp.ShopValues.Length; i <= iMax; i++)
		{
			builder.AddProduct(kCoinsIAPProductIDPrefix + i, ProductType.Consumable);
		}

		for (int i = 0; i < _sp.chars.Length; ++i)
		{
			var ch = _sp.chars[i];
			// Only characters that can be bought with real money get a product. The ID uses
			// inAppIndex, the same number that BuyCharByInAppIndex and OpenCharByInAppIndex take.
			if(ch.howToGet == StatePersister.HowToGet.ForCoinsAndInApp || ch.howToGet == StatePersister.HowToGet.ForInApp)
			{
				builder.AddProduct(kCharIAPProductIDPrefix + ch.inAppIndex, ProductType.NonConsumable);
			}
		}

		builder.AddProduct(kUnlockAllProductID, ProductType.NonConsumable);

		// Initialization is asynchronous and answers through OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}

	void LogPurchase(Product p)
	{
		string iso = p.metadata.isoCurrencyCode;
		// The reported price is scaled by LogPurchaseFactor, for example 0.99 × 0.5 = 0.495, and
		// both analytics calls receive the same scaled value.
		float price = (float)p.metadata.localizedPrice * _sp.LogPurchaseFactor;

		Dictionary<string, object> FBData = new Dictionary<string, object>();
		FBData.Add("coinsBeforeBuy", _sp.TotalCoins);
		FB.LogPurchase(price, iso, FBData);

		var appsflyer_dictionary = new Dictionary<string, string>
		{
			{ AFInAppEvents.CURRENCY, iso },
			{ AFInAppEvents.REVENUE, price.ToString() },
			{ AFInAppEvents.QUANTITY, "1" }
		};
		AppsFlyer.trackRichEvent (AFInAppEvents.PURCHASE, appsflyer_dictionary);
	}

	void NotifyIAPNeedToHideScreen()
	{
		MyDebug.Log("InAppManager: Hiding screen");
		if (OnNeedToHideScreen != null)
		{
			OnNeedToHideScreen();
		}
	}
	void NotifyIAPNeedToUnHideScreen()
	{
		MyDebug.Log("InAppManager: Unhiding screen");
		if (OnNeedToUnHideScreen != null)
		{
			OnNeedToUnHideScreen();
		}
	}
	

	#endregion

	#region MonobehMetods
	void Awake()
	{
		// Registering in the Toolbox is how other objects reach this manager, and
		// DontDestroyOnLoad keeps it, along with its store callbacks, alive across scene loads.
		Singleton<Toolbox>.Instance.inAppManager = this;

		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// _sp must be set before BuildConfiguration, because the product list is built from
		// ShopValues and chars.
		_sp = Singleton<Toolbox>.Instance.statePersister;

		BuildConfiguration();
	}
	#endregion

	#region Members

	// Constant holds a string to display when product price are unknown - used for backup
	private const string kDefaultPriceString = "$";

	/// <summary>
	/// The verifier is assigned in the inspector, and ProcessPurchase and OnPurchaseFailed depend
	/// on it.
	/// </summary>
	[SerializeField]
	private InAppVerifier _verifier;

	private bool _infoRecieved;

	#region Info
	public bool InfoRecieved{get {return _infoRecieved;}}
	#endregion

	#region IAP

	private IStoreController _controller;
	private IExtensionProvider _extensions;
	private ConfigurationBuilder _builder;

	private StatePersister _sp;

	private Product _lastProduct;

	#region IAP id
	public readonly string kCoinsIAPProductIDPrefix = "com.ralnolor.ssp.iap.coins";
	public readonly string kCharIAPProductIDPrefix = "com.ralnolor.ssp.iap.char";
	public readonly string kUnlockAllProductID = "com.ralnolor.ssp.iap.ua";
	#endregion IAP id

	#region JSON Clasess for IAP Receipt
	[Serializable]
	public class ReceiptInfo
	{
		public string Store;
		public string TransactionID;
		public string Payload;
	}
	#endregion

	#region IAP method
	/// <summary>
	/// Called to reswtore purchases
	/// </summary>
	public void RestorePurchases()
	{
		NotifyIAPNeedToHideScreen();

		// The restore result is only logged before the screen is unhidden; any restored purchase
		// is handled through ProcessPurchase.
		_extensions.GetExtension<IAppleExtensions>().RestoreTransactions
		(
			(result) =>
			{
				if(result)
				{
					MyDebug.Log("InAppManager: Success restoration");
				}
				else
				{
					MyDebug.Log("InAppManager: Failed restoration");
				}
				NotifyIAPNeedToUnHideScreen();               
			}
		);
	}

	public void BuyCoinsByInAppIndex(int coinsInAppIndex)
	{
		// A Buy call made before the store is initialized returns silently, without hiding the
		// screen or raising any event.
		if(!InfoRecieved)
		{
			return;
		}

		StartCoroutine(BuyItem(_controller.products.WithID(kCoinsIAPProductIDPrefix + coinsInAppIndex.ToString())));
	}

	public void BuyCharByInAppIndex(int charInAppIndex)
	{
		if(!InfoRecieved)
		{
			return;
		}

		StartCoroutine(BuyItem(_controller.products.WithID(kCharIAPProductIDPrefix + charInAppIndex.ToString())));
	}

	public void BuyUnlockAll()
	{
		if(!InfoRecieved)
		{
			return;
		}

		StartCoroutine(BuyItem(_controller.products.WithID(kUnlockAllProductID)));
	}
	#endregion IAP callbacks actions

	#endregion IAP

	#endregion
}
