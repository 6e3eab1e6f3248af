namespace AdColony
{
	/// <summary> Defines options used when presenting AdColony end card engagement UI </summary>
	public enum AdsIAPEngagementType
	{
		/// <summary> Shows the IAP in 'gift' style at the end of a video </summary>
		AdColonyIAPEngagementEndCard,
		/// <summary> Shows the IAP in 'loot box' style as an overlay before the video starts </summary>
		AdColonyIAPEngagementOverlay
	}
}
