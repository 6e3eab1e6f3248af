namespace AdColony
{
	/// <summary>Ad network SDK interface</summary>
	public interface IAds
	{
		// Methods

		/// <summary>Configures the SDK</summary>
		/// <message>Must be called one time only before any ad content has been requested. The AdColony SDK must be configured with an app id and the id string for at least one non-native zone.</message>
		/// <remarks>This method configures the SDK (See also AdColony Docs: Instance/configure).</remarks>
		/// <param name="appId">AdColony application ID (found in your AdColony Control Panel)</param>
		/// <param name="options">New AdColony.AppOptions() must be passed explicitly. Unity fails to invoke this method with default parameters.</param>
		/// <param name="zoneIds">The zones used for your app</param>
		void Configure(string appId, AppOptions options, params string[] zoneIds);

		/// <summary>Gets the current SDK version</summary>
		/// <message>Returns the current SDK version.</message>
		/// <remarks>This method returns the SDK version (See also AdColony Docs: Instance/getSDKVersion).</remarks>
		string GetSDKVersion();

		/// <summary>Request an interstitial ad from AdColony</summary>
		/// <remarks>This method asynchronously requests an interstitial ad for the zone specified by the zoneID string (See also AdColony Docs: Instance/requestInterstitial).</remarks>
		/// <param name="zoneId">The string identifier for the zone the ad is played in.</param>
		/// <param name="adOptions">New AdColony.AdOptions() must be passed explicitly. Unity fails to invoke this method with default parameters.</param>
		void RequestInterstitialAd(string zoneId, AdOptions adOptions);

		/// <summary>Gets a reference to the zone object with the specified identifier</summary>
		/// <message>Returns the zone object with the specified identifier.</message>
		/// <remarks>This method returns the specified zone object (See also AdColony Docs: Instance/getZone).</remarks>
		Zone GetZone(string zoneId);

		/// <summary>Indicates who to present the ad to</summary>
		/// <message>Indicates who to present the ad to.</message>
		/// <remarks>This method indicates the identity of the current player (See also AdColony Docs: Instance/getUserID).</remarks>
		string GetUserID();

		/// <summary>Indicates to AdColony how to configure app options</summary>
		/// <message>Allows the developer to set app options.</message>
		/// <remarks>This method sets the global app options (See also AdColony Docs: Instance/setAppOptions).</remarks>
		void SetAppOptions(AppOptions options);

		/// <summary>Gets the current app options</summary>
		/// <message>Returns the global app options.</message>
		/// <remarks>This method gets the AdColony global app options (See also AdColony Docs: App Options/getAppOptions).</remarks>
		AppOptions GetAppOptions();

		/// <summary>Sends customer AdColony metrics for retention, social, and freq. capping</summary>
		/// <message>Posts custom metrics to the AdColony control panel.</message>
		/// <remarks>This method sends custom data to the AdColony control panel for customers to use (See also AdColony Docs: Instance/sendCustomMessage). </remarks>
		/// <param name="type">Defines the custom message type, as defined in your AdColony control panel.</param>
		/// <param name="content">The message content defines the payload of this custom message.</param>
		void SendCustomMessage(string type, string content);

		/// <summary>Logs an in-app purchase event for AdColony to track engaged end cards</summary>
		/// <message>Logs an in-app purchase for revenue tracking.</message>
		/// <remarks>This method will send in-app purchase events to AdColony for revenue tracking (See also AdColony Docs: Instance/logInAppPurchase).</remarks>
		/// <param name="transactionId">The In-App purchase transaction ID</param>
		/// <param name="productId">The IAP product ID sold in-app</param>
		/// <param name="purchasePriceMicro">The In-App purchase price in one-millionth of a standard currency unit</param>
		/// <param name="currencyCode">The ISO 4217 3-letter currency code</param>
		void LogInAppPurchase(string transactionId, string productId, int purchasePriceMicro, string currencyCode);

		/// <summary>Plays a loaded AdColony interstitial video</summary>
		/// <message>Shows the ad.</message>
		/// <remarks>This method presents the video associated with the specified ad object (See also AdColony Docs: Ad/show).</remarks>
		/// <param name="ad">An initialized, video-loaded InterstitialAd object, as returned by the related AdColonyDelegate.onAdColonyAdAvailabilityChange callback</param>
		void ShowAd(InterstitialAd ad);

		/// <summary>Attempts to cancel an AdColony ad</summary>
		/// <message>Attempt to cancel an ad.</message>
		/// <remarks>This method attempts to cancel the ad (See also AdColony Docs: Ad/cancel).</remarks>
		/// <param name="ad">An InterstitialAd object</param>
		void CancelAd(InterstitialAd ad);

		/// <summary>Cleans up the in-memory InterstitialAd object</summary>
		/// <message>Removes ad reference from memory.</message>
		/// <remarks>This method removes the ad from memory, and therefore from the ads dictionary and may no longer be invoked (See also AdColony Docs: Ad/destroy).</remarks>
		/// <param name="id">ID of the ad to destroy</param>
		void DestroyAd(string id);
	}
}
