namespace SponsorPay 
{
	/// <summary>Represents a function, that will be called as a response to a Interstitial request that has failed</summary>
	/// <param name="message">The error message</param>
	public delegate void InterstitialRequestErrorReceivedHandler (string message);
}
