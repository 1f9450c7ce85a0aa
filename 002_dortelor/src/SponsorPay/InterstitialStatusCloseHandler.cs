namespace SponsorPay
{
	/// <summary>Represents a function, that will be called once the interstitial has been closed</summary>
	/// <param name="closeReason">The reason why the interstitial was closed</param>
	public delegate void InterstitialStatusCloseHandler (string closeReason);
}
