/// <summary>
/// Tapjoy view kinds: offerwall, full-screen ad, or video ad.
/// </summary>
public enum TapjoyViewType
{
	OFFERWALL = 0,
	FULL_SCREEN_AD = 1,
	VIDEO_AD = 2,
}
