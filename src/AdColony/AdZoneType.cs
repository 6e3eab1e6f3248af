namespace AdColony
{
	/// <summary>Used to indicate the ad placement</summary>
	public enum AdZoneType
	{
		/// <summary>Where the single ad occupies the whole screen.</summary>
		AdColonyZoneTypeInterstitial,
		/// <summary>Where the single ad is placed somewhere on the screen, but not taking up the whole screen. (Currently unavailable).</summary>
		AdColonyZoneTypeBanner,
		/// <summary>Where the single ad is constrained with other native UI elements. (Currently unavailable). See onAdColonyNativeRequestFilled.</summary>
		AdColonyZoneTypeNative
	}
}
