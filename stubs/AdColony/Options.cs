// Stand-in for the AdColony SDK's option and ad types, named by AdColony/IAds.cs; nothing uses them.
namespace AdColony
{
	public class AppOptions { }
	public class AdOptions { }
	public class Zone { }
	public class InterstitialAd { }
}
