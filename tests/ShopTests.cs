/*
 * Tests the character shop through UIManager messages and Program.Swipe. It covers opening the
 * shop only from the start or game-over screen, snapping the list to one character, and buying
 * with coins or falling back to the coin store. It also covers unlocking by a like, selecting a
 * character, and an in-app purchase the store declines. Characters sit one ninth of the list
 * apart, so every swipe target is written in ninths.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ShopTests : World
{
	private static ScrollController List { get { return Ui.charScrollController; } }

	private static void OpenShop()
	{
		StartGame();
		Press("UIManager", "ShopButtonPressed");
	}

	[Fact]
	public void ShopOpensOnlyFromStartOrGameOverAndBackCloses()
	{
		OpenShop();
		Assert.True(Ui.uiAnimator.GetBool("ShowShop"));
		Assert.Equal("POSTMAN", Ui.charShopName.text);
		Assert.True(Ui.selectedButton.activeSelf);
		Assert.False(Ui.selectButton.activeSelf);

		Press("UIManager", "BackButtonPressed");
		Assert.False(Ui.uiAnimator.GetBool("ShowShop"));

		Press("UIManager", "PlayButtonPressed");
		Press("UIManager", "ShopButtonPressed");
		// Once play has started, the shop button no longer opens the shop.
		Assert.False(Ui.uiAnimator.GetBool("ShowShop"));
	}

	[Fact]
	public void SwipeChangesTheCharacterByTheHalfStepRuleAndSnaps()
	{
		OpenShop();
		ClearOutput();
		// 1.6/9 is 1.6 steps along, past the half-way mark, so the list settles on index 2 and
		// snaps to exactly 2/9.
		Program.Swipe(1.6f / 9f);

		Assert.Equal(2, List.currentCharIndex);
		Assert.Equal("BANDIT", Ui.charShopName.text);
		Assert.True(Ui.buyCoinsButton.activeSelf);
		Assert.Contains("Sound: slider", Output);
		Assert.Equal("BanditBig", List.bigCharPicImage.sprite.name);
		// A character not yet owned is drawn with the black-and-white material.
		Assert.Equal(List.bwMaterial, List.bigCharPicImage.material);
		Assert.Equal(2f / 9f, List.GetComponent<ScrollRect>().horizontalNormalizedPosition, 4);

		// 0.4/9 is under half a step, so the list falls back to index 0 and position 0.
		Program.Swipe(0.4f / 9f);
		Assert.Equal(0, List.currentCharIndex);
		Assert.Null(List.bigCharPicImage.material);
		Assert.Equal(0f, List.GetComponent<ScrollRect>().horizontalNormalizedPosition, 4);
	}

	[Fact]
	public void BuyingForCoinsSpendsTheTierPriceOrOpensTheCoinStore()
	{
		OpenShop();
		Program.Swipe(5f / 9f);
		Assert.Equal("FIREFIGHTER", Ui.charShopName.text);
		// Firefighter costs 250, and the price is red while the 0 coins on hand fall short; with
		// enough coins it turns black.
		Assert.Equal("250", Ui.buyCoinsPriceText.text);
		Assert.Equal(Color.red, Ui.buyCoinsPriceText.color);
		Press("UIManager", "BuyCoinsButtonPressed");
		Assert.True(Ui.IAPCanvas.activeSelf);
		Assert.False(Sp.IfCharOpened("Firefighter"));
		Press("UIManager", "CloseIAPCanvasButtonPressed");

		Sp.TotalCoins = 130;
		Program.Swipe(1f / 9f);
		Program.Swipe(2f / 9f);
		Assert.Equal("100", Ui.buyCoinsPriceText.text);
		Assert.Equal(Color.black, Ui.buyCoinsPriceText.color);
		Press("UIManager", "BuyCoinsButtonPressed");
		// 130 coins minus Bandit's price of 100 leaves 30.
		Assert.Equal(30, Sp.TotalCoins);
		Assert.True(Sp.IfCharOpened("Bandit"));
		Assert.True(Ui.selectButton.activeSelf);
		Assert.Null(List.bigCharPicImage.material);
	}

	[Fact]
	public void LikeOpensThePageAndEveryLikeCharacter()
	{
		OpenShop();
		Program.Swipe(3f / 9f);
		Assert.True(Ui.likeButton.activeSelf);
		Press("UIManager", "LikeButtonPressed");

		Assert.Contains("OpenURL: " + Constants.kFollowUsURLDefaultValue, Output);
		// One like opens both Basketball and Pirat but not Ginger.
		Assert.True(Sp.IfCharOpened("Basketball"));
		Assert.True(Sp.IfCharOpened("Pirat"));
		Assert.False(Sp.IfCharOpened("Ginger"));
		Assert.True(Ui.selectButton.activeSelf);
	}

	[Fact]
	public void SelectingMakesAnOpenedCharacterCurrentAndSavesIt()
	{
		OpenShop();
		Program.Swipe(3f / 9f);
		Press("UIManager", "LikeButtonPressed");
		Press("UIManager", "SelectButtonPressed");

		Assert.Equal(3, Sp.CurrentCharIndex);
		Assert.False(Ui.uiAnimator.GetBool("ShowShop"));
		Assert.Equal(3, Object.FindObjectOfType<CharController>().GetComponent<Animator>().GetInteger("CharNumber"));
		// Restart keeps the saved data, so the shop reopens on Basketball as the selected
		// character.
		Restart();
		Press("UIManager", "ShopButtonPressed");
		Assert.Equal("BASKETBALL", Ui.charShopName.text);
		Assert.True(Ui.selectedButton.activeSelf);
	}

	[Fact]
	public void InAppCharacterAsksTheStoreAndUnhidesWhenUnpaid()
	{
		OpenShop();
		Assert.Equal("$6.99", Ui.unlockAllShopButtonPriceText.text);
		Program.Swipe(6f / 9f);
		Assert.True(Ui.buyInAppButton.activeSelf);
		Assert.Equal("$1.99", Ui.buyInAppPriceText.text);
		ClearOutput();

		// SendMessage is called directly instead of Press so that no frame runs yet; this lets the
		// connecting canvas be seen before the store's answer arrives on the next frame.
		GameObject.Find("UIManager").SendMessage("BuyInAppButtonPressed");
		Assert.True(Ui.connectingCanvas.activeSelf);
		Host.Frame();
		Assert.False(Ui.connectingCanvas.activeSelf);
		Assert.Contains("InAppManager: Error purchasing: PaymentDeclined", Output);
		// A declined payment leaves Idol locked.
		Assert.False(Sp.IfCharOpened("Idol"));
	}
}
