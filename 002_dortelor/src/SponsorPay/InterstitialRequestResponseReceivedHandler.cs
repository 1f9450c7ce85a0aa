namespace SponsorPay 
{
	/// <summary>Represents a function, that will be called as a response to a Interstitial request that has succeeded</summary>
	/// <param name="offersAvailable">true if a video is available to show, false if not</param>
	public delegate void InterstitialRequestResponseReceivedHandler (bool offersAvailable);
}
