using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests : World
{
	private static InAppManager Iap { get { return Toolbox.Instance.inAppManager; } }
	private static ParseManager Pm { get { return Toolbox.Instance.parseManager; } }

	public override void Dispose()
	{
		StandInStore.NextPurchasePaid = false;
		base.Dispose();
	}

	/// <summary>
	/// Builds a purchased product with a USD price and a transaction id of T- plus the product id,
	/// so the success path can be called without a store.
	/// </summary>
	private static Product Bought(string id, decimal price)
	{
		return new Product
		{
			definition = new ProductDefinition { id = id },
			metadata = new ProductMetadata { localizedPrice = price, isoCurrencyCode = "USD" },
			transactionID = "T-" + id
		};
	}

	[Fact]
	public void UnpaidPurchasesFailAndUnhideAndPaidOnesAreRefusedAsPirated()
	{
		StartGame();
		ClearOutput();
		Press("UIManager", "BuyCoins2ButtonPressed");
		Assert.Contains("InAppManager: Hiding screen", Output);
		Press("UIManager", "BuyUnlockAllButtonPressed");
		// Both unpaid purchases must fail; the number of PaymentDeclined lines is the number of
		// pieces after splitting, minus one.
		Assert.Equal(2, Output.Split("Error purchasing: PaymentDeclined").Length - 1);
		Assert.False(Ui.connectingCanvas.activeSelf);
		Assert.Equal(0, Sp.TotalCoins);
		Assert.False(Sp.AllCharsUnlocked);

		// A paid purchase whose receipt fails local validation marks the user Pirate, still
		// confirms the transaction to the store and grants nothing.
		StandInStore.NextPurchasePaid = true;
		Press("UIManager", "BuyCoins1ButtonPressed");
		Assert.Contains("Verifyer: Local validation failed", Output);
		Assert.Equal("Pirate", ParseUser.CurrentUser["UserPayState"]);
		Assert.Contains(StandInStore.Confirmed, t => t.StartsWith("GPA."));
		Assert.False(Ui.connectingCanvas.activeSelf);
		Assert.Equal(0, Sp.TotalCoins);

		ClearOutput();
		bool refused = false;
		Product receipt = Bought(Iap.kUnlockAllProductID, 6.99m);
		receipt.receipt = "{\"Store\":\"AppleAppStore\",\"TransactionID\":\"1\",\"Payload\":\"MIIT\"}";
		Iap.GetComponent<InAppVerifier>().VerifyPurchaseIOS(receipt, p => { }, p => refused = true, p => { },
			(InAppVerifier.VerificationStrenght)Sp.IAPCheckStrength);
		Assert.True(refused);
	}

	[Fact]
	public async Task VerifiedPurchasesGrantAndAreLoggedAndSavedInReleaseBuilds()
	{
		StartGame();
		Press("UIManager", "OpenIAPCanvas");
		Assert.Equal("$0.99", Ui.coins1Price.text);
		Assert.Equal(Sp.ShopValues[1].ToString(), Ui.coins2NumberOfCoins.text);

		// Product ids count from 1, so coins pack 2 grants ShopValues[1]; buying it also turns
		// popup ads off.
		Iap.OnVerifySuccess(Bought(Iap.kCoinsIAPProductIDPrefix + 2, 2.99m));
		Assert.Equal(Sp.ShopValues[1], Sp.TotalCoins);
		Assert.Equal(Sp.ShopValues[1].ToString(), Ui.totalCoinsText.text);
		Assert.False(Sp.PopupAdsEnabled);

		Iap.OnVerifySuccess(Bought(Iap.kCharIAPProductIDPrefix + 2, 1.99m));
		Assert.True(Sp.IfCharOpened("Idol"));
		Assert.False(Sp.IfCharOpened("Soldier"));

		// In a release build the purchase is reported too. The analytics lines carry a revenue of
		// 7, while the saved Parse record keeps the price of 10 and joins the now Paying user's
		// Purchases.
		Host.DebugBuild = false;
		ClearOutput();
		int coins = Sp.TotalCoins;
		Iap.OnVerifySuccess(Bought(Iap.kUnlockAllProductID, 10m));
		Host.Frame();
		Assert.True(Sp.AllCharsUnlocked);
		Assert.False(Ui.unlockAllIapBlock.activeSelf);
		Assert.Contains("FB.LogPurchase 7 USD coinsBeforeBuy=" + coins, Output);
		Assert.Contains("AppsFlyer af_purchase af_currency=USD,af_revenue=7,af_quantity=1", Output);
		ParseObject saved = await ParseObject.GetQuery("Purchases").WhereEqualTo("inappid", Iap.kUnlockAllProductID).FirstOrDefaultAsync();
		Assert.Equal(10f, saved["sum"]);
		Assert.Equal("Paying", ParseUser.CurrentUser["UserPayState"]);
		Assert.Contains(saved, ((IEnumerable)ParseUser.CurrentUser["Purchases"]).Cast<object>());
	}

	[Fact]
	public void RestoreHidesRestoresAndUnhides()
	{
		StartGame();
		ClearOutput();
		Press("UIManager", "RestoreButtonPressed");
		Assert.Contains("InAppManager: Hiding screen", Output);
		Assert.Contains("InAppManager: Success restoration", Output);
		Assert.False(Ui.connectingCanvas.activeSelf);
	}

	[Fact]
	public void ParseLogsInAnonymouslyFollowsTheConfigAndSwitchesToFacebook()
	{
		// The config is seeded before start and kept by keepServer. The shop values go in as longs
		// and come back as ints, and the missing low price tier takes its default.
		ParseServer.Clear();
		ParseServer.Config[Constants.kCoinsForVideoParseKey] = 75;
		ParseServer.Config[Constants.kShopValuesParseKey] = new List<object> { 100L, 200L, 300L };
		StartGame(keepServer: true);
		Assert.Contains("PM: Signed up as Anonymous user", Output);
		Assert.Equal(75, Sp.CoinsForVideo);
		Assert.Equal(new[] { 100, 200, 300 }, Sp.ShopValues);
		Assert.Equal(Constants.kLowPriceTierDefaultValue, Sp.LowPriceTier);

		ClearOutput();
		// A restart must log the saved anonymous user back in without a new sign-up.
		Restart();
		Assert.Contains("PM: Logged as Anonymous user", Output);
		Assert.DoesNotContain("SignUp", Output);
		ParseUser anon = ParseUser.CurrentUser;
		Assert.Equal(anon.ObjectId, Pm.GetParseUserId());

		// Empty Facebook credentials fail and leave the anonymous login in place. Real ones switch
		// to a different Parse user, and disconnecting leaves an empty user id.
		Pm.LoginWithFacebookUser("", "");
		Host.Frame();
		Assert.False(Pm.LoggedAsFB);
		Assert.Contains("PM: FB login error", Output);
		Pm.DisconnectFacebook();

		Pm.LoginWithFacebookUser("1001", "token");
		Host.Frame();
		Assert.True(Pm.LoggedAsFB);
		Assert.False(Pm.LoggedAsAnon);
		Assert.NotEqual(anon.ObjectId, Pm.GetParseUserId());
		Assert.Equal(ParseUser.CurrentUser.ObjectId, Pm.GetParseUserId());

		Pm.DisconnectFacebook();
		Assert.False(Pm.LoggedAsFB);
		Assert.Equal(string.Empty, Pm.GetParseUserId());
	}
}
