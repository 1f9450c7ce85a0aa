namespace SportsData
{
	/// <summary>
	/// Whether a store offer can be claimed now. Ok, eOk and Success are names callers use for OK.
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
		Success = OK,
	}
}
