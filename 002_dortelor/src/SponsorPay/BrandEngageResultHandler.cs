namespace SponsorPay 
{
	/// <summary>Delegate for result message from Brand Engage client</summary>
	/// <param name="message">The result message from Brand Engage client e.g. BrandEngage.FINISHED</param>
	public delegate void BrandEngageResultHandler (string message);
}
