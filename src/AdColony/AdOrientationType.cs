/*
 * Enumerates the three orientation values used by the AdColony bindings.
 */
namespace AdColony
{
	public enum AdOrientationType
	{
		AdColonyOrientationPortrait,
		AdColonyOrientationLandscape,
		AdColonyOrientationAll
	}
}
