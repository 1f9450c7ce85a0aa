namespace SportsData
{
	/// <summary>
	/// Whether a store offer can be claimed now. Ok and eOk are names callers use for OK; Success
	/// (the deep link that activates an offer) is the result ActivateStoreOffer accepts, OK_Unstarted.
	/// </summary>
	public enum StoreOfferClaimResult
	{
		OK = 0,
		OK_Unstarted,
		OfferClaimed,
		OfferExpired,
		OfferHidden,
		OfferOnCoolDown,
		InsufficientFunds,
		InvalidTime,
		eWaitingOnExpiration,

		Ok = OK,
		eOk = OK,
		Success = OK_Unstarted,
	}
}
