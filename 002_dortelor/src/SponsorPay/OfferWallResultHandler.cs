namespace SponsorPay 
{
	/// <summary>Delegate for result message from Offer Wall client</summary>
	/// <param name="message">The result message from Offer Wall client e.g. OfferWall.NO_ERROR or OfferWall.LOAD_FAIL</param>
	public delegate void OfferWallResultHandler (string message);
}
