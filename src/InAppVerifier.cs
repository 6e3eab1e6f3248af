using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing;
using System.Threading.Tasks;

using Parse;

/// <summary>
/// Each verification path below ends by invoking exactly one of the success, fail or server-error
/// callbacks.
/// </summary>
public class InAppVerifier : MonoBehaviour
{
	/// <summary>
	/// Teh verification strength. 
	/// DontVerify - no verification.
	/// LocalVerify - validates user receipt locally.
	/// ReceiptVerify - validates local and local receipt (contact with Google indexer).
	/// ReceiptAndIDVerify - same as NetReceipt + some transactionID save/validate to Parse DB, so user can't use same transactionID 
	/// </summary>
	public enum VerificationStrenght
	{
		/// <summary>
		/// The numeric order matters: InAppManager casts a stored int to this enum and compares it
		/// against DontVerify.
		/// </summary>
		DontVerify = 0,
		LocalVerify = 1,
		ReceiptVerify = 2,
		ReceiptAndIDVerify = 3 
	}

	/// <summary>
	/// Function called when purchase receipt validation fail
	/// </summary>
	/// <param name="product"></param>
	public delegate void VerifyFail(Product product);

	/// <summary>
	/// Function called when purchase valodation server error
	/// </summary>
	/// <param name="product"></param>
	public delegate void VerifyServerError(Product product);


	/// <summary>
	/// Function called whan purchase validation success
	/// </summary>
	/// <param name="product"></param>
	public delegate void VerifySuccess(Product product);

	/// <summary>
	/// Validates receipt of teh IOS Store. 
	/// See delagates as callbacks: VerifySuccess VSuccsessFunc, VerifyFail VFailFunc and VerifyServerError VServerErrorFunc
	/// </summary>
	/// <param name="product">Product that purchased.</param>
	/// <param name="verificationStrenght">Verification strenght (See VenerificationStrenght enaum)</param>
	/// <returns></returns>
	public void VerifyPurchaseIOS(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght = VerificationStrenght.ReceiptVerify)
	{
		StartCoroutine(VerifyPurchaseIOSAppStoreCorutine(product, VSuccsessFunc, VFailFunc, VServerErrorFunc, verificationStrenght));
	}

	/// <summary>
	/// Validates receipt for the Google play. 
	/// See delagates as callbacks: VerifySuccess VSuccsessFunc, VerifyFail VFailFunc and VerifyServerError VServerErrorFunc
	/// </summary>
	/// <param name="product">Product that purchased.</param>
	/// <param name="verificationStrenght">Verification strenght (See VenerificationStrenght enaum)</param>
	/// <returns></returns>
	public void VerifyPurchaseAndroidGoogle(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght = VerificationStrenght.ReceiptVerify)
	{
		StartCoroutine(VerifyPurchaseAndroidGoogleCorutine(product, VSuccsessFunc, VFailFunc, VServerErrorFunc, verificationStrenght));
	}

	/// <summary>
	/// Class contain purchase data from Google play revcipt for internal use.
	/// </summary>
	class GooglePurchaseData
	{
		/// <summary>
		/// Constructor GooglePurchaseData
		/// </summary>
		/// <param name="receipt">Google play receipt string.</param>
		public GooglePurchaseData(string receipt)
		{
			try
			{
				// The receipt is JSON whose Payload is itself a JSON string holding json and
				// signature. Any parse failure leaves both fields empty.
				var receiptData = JsonUtility.FromJson<GooglePurchaseReceipt>(receipt);
				var purchaseData = JsonUtility.FromJson<GooglePurchasePayload>(receiptData.Payload);

				inAppPurchaseData = purchaseData.json;
				inAppDataSignature = purchaseData.signature;
			}
			catch
			{
				MyDebug.Log ("Could not parse receipt: " + receipt);
				inAppPurchaseData = string.Empty;
				inAppDataSignature = string.Empty;
			}
		}

		/// <summary>
		/// Некий json комбо строкого для отправки на сервак верфикации
		/// Не вылезай отсюда.
		/// </summary>
		/// <returns>The verifier receipt data.</returns>
		public string GetVerifierReceiptData ()
		{
			// Returns empty if either part is missing, which includes the case of a failed parse.
			if(string.IsNullOrEmpty(inAppPurchaseData) || string.IsNullOrEmpty(inAppDataSignature))
			{
				return string.Empty;
			}

			// The data is inserted as a raw JSON object and only the signature is quoted: data
			// {"a":1} and signature xyz give { "data":{"a":1}, "signature":"xyz"}.
			string returnString = "{ \"data\":" + inAppPurchaseData + ", \"signature\":\"" + inAppDataSignature + "\"}";

			return returnString;
		}

		/// <summary>
		/// Google play IAP receipt json class.
		/// </summary>
		/// <param name="JsonPayload">Json payload.</param>

		[System.Serializable]
		struct GooglePurchasePayload
		{
			public string json;
			public string signature;
		}
		/// <summary>
		/// Google play IAP receipt json class.
		/// </summary>
		/// <param name="Payload">Payload.</param>
		[System.Serializable]
		struct GooglePurchaseReceipt
		{
			public string Payload;
		}
		//data
		public string inAppPurchaseData;
		//signature
		public string inAppDataSignature;
	}

	[System.Serializable]
	public class ReceiptInfo
	{
		public string Store;
		public string TransactionID;
		public string Payload;
	}

	/// <summary>
	/// IOS corutine. Verify receipt from InAppPurchase.
	/// </summary>
	/// <returns>The purchase IOS app store corutine.</returns>
	/// <param name="product">Product that required to validate.</param>
	private IEnumerator VerifyPurchaseIOSAppStoreCorutine(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght)
	{
		ReceiptInfo rInfo = JsonUtility.FromJson<ReceiptInfo>(product.receipt);
		string receipt = rInfo.Payload;

		string transactionID = product.transactionID;

		//Validation required or not
		if(verificationStrenght == VerificationStrenght.DontVerify)
		{
			MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Validation disabled, success");
			VSuccsessFunc(product);
			yield break;
		}

		MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting local verification");

		//Local validation
		var keys = GooglePlayTangle.Data();
		// Validate throws IAPSecurityException when the receipt fails the signature or identifier
		// check. Only that exception counts as a local failure.
		var validator = new CrossPlatformValidator(keys, AppleTangle.Data(), Application.identifier);

		try
		{
			IPurchaseReceipt[] results = validator.Validate(product.receipt);

			MyDebug.Log (Time.realtimeSinceStartup + " Verifyer: Local validating finished");
		}
		catch (IAPSecurityException)
		{
			MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Local validation failed");
			VFailFunc(product);
			yield break;
		}

		//Cross check required or not
		if( verificationStrenght == VerificationStrenght.LocalVerify)
		{
			VSuccsessFunc(product);
			yield break;
		}


		MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting server verification");

		string quary = "{\"receiptdata\":\"" + receipt + "\",\"password\":\"" + _iOSPrivateKey + "\"}";

		byte[] postData = System.Text.Encoding.UTF8.GetBytes(quary);

		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");

		const float CheckPeriod = 0.1f;
		float timeOut = _checkTimeout;

		WWW www = new WWW(kiOSServerURL, postData, headers);

		// Time is counted by subtracting CheckPeriod on each wait, not by the clock. The default 8
		// seconds allows about 80 polls, and WaitForSeconds follows Time.timeScale, so the real
		// wait can be longer.
		while (!www.isDone && timeOut > 0.0f)
		{
			timeOut -= CheckPeriod;

			yield return new WaitForSeconds(CheckPeriod);
		}

		if (www.isDone)
		{
			MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server answer recieved");

			string returnText = www.text;

			//Receipt validated, billing complete check depends on strenght
			if (returnText.Contains (kValidatedSign))
			{
				//Receipt is validate, update user info
				if(verificationStrenght == VerificationStrenght.ReceiptVerify)
				{
					VSuccsessFunc(product);
					yield break;
				}
				else if(verificationStrenght == VerificationStrenght.ReceiptAndIDVerify && (_pm.LoggedAsAnon || _pm.LoggedAsFB))
				{
					//IDVerification required and Parse connected. Checking
					MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Receipt valideted, starting transaction ID verification. ID = " + transactionID);

					// Waits for the ID check, which invokes the callback itself.
					yield return StartCoroutine(IdVerifyCorutine(transactionID, product, VSuccsessFunc, VFailFunc, VServerErrorFunc));
				}
				else
				{
					//Verification required or parse isn't ready
					VSuccsessFunc(product);
				}
			}
			else if(returnText.Contains(kNotValidatedSign) || returnText.Contains(kValidateErrorSign))
			{
				//Validation failed
				VFailFunc(product);
			}
			else
			{
				//Unknown result
				//Can't happen
				VFailFunc(product);
			}
		}
		else
		{
			//Server is busy, check receipt later.
			//Save product, and stop now

			MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server timed out!");

			// A timeout is reported as a server error, not a failure, so the caller can leave the
			// purchase pending.
			VServerErrorFunc(product);
		}
	}

	//======Android===========
	/// <summary>
	/// Android corutine. Verify receipt from InAppPurchase.
	/// </summary>
	/// <returns>The purchase android google corutine.</returns>
	/// <param name="product">Product that required</param>
	private IEnumerator VerifyPurchaseAndroidGoogleCorutine(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght)
	{
		// The receipt is parsed before the DontVerify check. A parse failure only logs and leaves
		// empty fields.
		GooglePurchaseData googleReceiptdata = new GooglePurchaseData(product.receipt);

		string transactionID = product.transactionID;

		//Validation required or not
		if(verificationStrenght == VerificationStrenght.DontVerify)
		{
			MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Validation disabled, success");
			VSuccsessFunc(product);
			yield break;
		}

		MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting local verification");
		//Local validation
		var keys = GooglePlayTangle.Data();
		var validator = new CrossPlatformValidator(keys, AppleTangle.Data(), Application.identifier);

		try
		{
			IPurchaseReceipt[] results = validator.Validate(product.receipt);

			MyDebug.Log (Time.realtimeSinceStartup + " Verifyer: Local validating finished");
		}
		catch (IAPSecurityException)
		{
			MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Local validation failed");
			VFailFunc(product);
			yield break;
		}

		//Cross check required or not
		if( verificationStrenght == VerificationStrenght.LocalVerify)
		{
			VSuccsessFunc(product);
			yield break;
		}

		MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting server verification");

		//VERIFICATION
		const float CheckPeriod = 0.1f;
		float timeOut = _checkTimeout;

		string receiptData = googleReceiptdata.GetVerifierReceiptData();

		MyDebug.Log("Verifier: receiptdata: " + receiptData);

		// Both the sandbox and the live public keys are sent with every request.
		string quary = "{\"receiptdata\":" + 
			receiptData + 
			",\"pks\":\"" + _googlePublicSandboxKey +
			"\", \"pkl\":\"" + _googlePublicLiveKey + "\"}";

		MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: quary:  " + quary);

		byte[] postData = System.Text.Encoding.UTF8.GetBytes(quary);

		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");

		WWW www = new WWW(kAndroidServerURL, postData, headers);

		while (!www.isDone && timeOut > 0.0f)
		{
			timeOut -= CheckPeriod;

			yield return new WaitForSeconds(CheckPeriod);
		}

		if (www.isDone)
		{
			MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server answer recieved");

			string returnText = www.text;

			//Receipt validated
			if (returnText.Contains (kValidatedSign))
			{
				if(verificationStrenght == VerificationStrenght.ReceiptVerify)
				{
					//Receipt is validate, complete
					VSuccsessFunc(product);
					yield break;
				}
				else if(verificationStrenght == VerificationStrenght.ReceiptAndIDVerify && (_pm.LoggedAsAnon || _pm.LoggedAsFB))
				{
					MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Receipt valideted, starting transaction ID verification. ID = " + transactionID);

					//LOCKID VERIFICATION
					//In case of Lock ID verification

					yield return StartCoroutine(IdVerifyCorutine(transactionID, product, VSuccsessFunc, VFailFunc, VServerErrorFunc));
				}
				else
				{
					//Verification required or Parse isn't ready
					VSuccsessFunc(product);
				}

			}
			else if(returnText.Contains(kNotValidatedSign) || returnText.Contains(kValidateErrorSign))
			{
				VFailFunc(product);
			}
			else
			{
				//Can't happen
				VFailFunc(product);
			}
		}
		else
		{
			MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server timed out!");
			VServerErrorFunc(product);
		}
	}

	IEnumerator IdVerifyCorutine(string transactionID, Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc)
	{
		// A transaction ID is accepted only once: it is looked up in the InApp class under transID
		// and saved there when absent.
		var query = ParseObject.GetQuery(kInAppParseClassName).WhereEqualTo(kInAppParseKey, transactionID);

		const float CheckPeriod = 0.1f;

		// This budget applies separately to the receipt request and to this query, so a
		// ReceiptAndIDVerify check can wait about twice _checkTimeout.
		float timeOut = _checkTimeout;

		MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Parse vaidation quary");

		_task = query.FirstOrDefaultAsync();

		bool stopFlag = false;

		// Stops on completion, fault, cancellation or a task exception, or when the timeout budget
		// runs out.
		while(!_task.IsCompleted && !_task.IsFaulted && !_task.IsCanceled && timeOut > 0 && !stopFlag)
		{
			timeOut -= CheckPeriod;

			if(_task.Exception != null)
			{
				stopFlag = true;
			}

			yield return new WaitForSeconds(CheckPeriod);
		}

		// A timeout or a faulted query counts as a server error, so the purchase can be checked
		// again.
		if(!_task.IsCompleted || _task.IsFaulted)
		{
			MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Parse validation failed, no connection to DB server");

			VServerErrorFunc(product);
		}
		else
		{
			ParseObject obj = _task.Result;

			// An existing record means the transaction ID was already used.
			if(obj != null)
			{
				MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Parse validation failed, transaction already used");
				VFailFunc(product);
			}
			else
			{
				//There is no transactionID in DB. This transaction is new
				
				var transactionObject = new ParseObject(kInAppParseClassName);
				transactionObject[kInAppParseKey] = transactionID;

				// The save is started but not awaited, so success is reported before it finishes.
				var task = transactionObject.SaveAsync();

				MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Parse validation transaction OK");

				VSuccsessFunc(product);
			}
		}
	}






	/// <summary>
	/// Parse manager for extended validation
	/// </summary>
	[Tooltip("Parse manager (Optional)")]
	[SerializeField]
	ParseManager _pm;

	/// <summary>
	/// IOS server URL
	/// </summary>
	const string kiOSServerURL = "https://iap-verifier.example/iap/v-apple/";
	/// <summary>
	/// Android server URL
	/// </summary>
	const string kAndroidServerURL = "https://iap-verifier.example/iap/v-android/";
	/// <summary>
	/// Server responce for transaction valid
	/// </summary>
	const string kValidatedSign = "VALIDATED";
	/// <summary>
	/// Server responce for transaction invalid
	/// </summary>
	const string kNotValidatedSign = "NOT VALID";
	/// <summary>
	/// Server responce for transaction check server unvailable
	/// </summary>
	const string kValidateErrorSign = "VALIDATEERROR";
	/// <summary>
	/// Private key for IOS. Generated in ITunesConnect
	/// </summary>
	[Tooltip("Private key from ITunesConnect")]
	[SerializeField]
	private string _iOSPrivateKey = string.Empty;

	/// <summary>
	/// Android Live public key (Live key must be set)
	/// </summary>
	[Tooltip("Public key from Google play dev")]
	[SerializeField]
	private string _googlePublicLiveKey = string.Empty;
	/// <summary>
	/// Android Sandbox public key
	/// </summary>
	[Tooltip("Public key from Google play (sandbox), may be same as dev")]
	[SerializeField]
	private string _googlePublicSandboxKey = string.Empty;

	/// <summary>
	/// Parse transaction database class name
	/// </summary>
	const string kInAppParseClassName = "InApp";
	/// <summary>
	/// Parse transaction database key name
	/// </summary>
	const string kInAppParseKey = "transID";
	/// <summary>
	/// Time in seconds how long wait for server answer
	/// </summary>
	[Tooltip("Time to wait server answer")]
	[SerializeField]
	private float _checkTimeout = 8.0f;

	private string _newReceipt = string.Empty;

	/// <summary>
	/// Shared by every ID check. A second check started before the first finishes replaces it.
	/// </summary>
	Task<ParseObject> _task;
}
