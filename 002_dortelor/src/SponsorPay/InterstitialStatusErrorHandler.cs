namespace SponsorPay 
{
	/// <summary>Represents a function, that will be called if something went wrong while sharing an interstitial</summary>
	/// <param name="message">The error message</param>
	public delegate void InterstitialStatusErrorHandler(string message);
}
