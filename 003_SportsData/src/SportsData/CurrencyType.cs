namespace SportsData
{
	/// <summary>
	/// Currency kind. Standard and Premium are the balances; balance loops run from 0 to Count.
	/// USD (a real-money price) lies after Count so no balance loop touches it.
	/// The other names are ones callers use for the same two currencies: Gold is premium and Cash
	/// standard as the reward and price views show them; names that differ only in case share a
	/// value because tuning names are parsed without regard to case.
	/// </summary>
	public enum CurrencyType
	{
		Standard = 0,
		Premium = 1,
		Count = 2,
		USD = 3,

		STANDARD = Standard,
		Secondary = Standard,
		CashSecondary = Standard,
		Cash = Standard,
		Credits = Standard,
		GreenBucks = Standard,
		MatchCreditsPremium = Standard,

		PREMIUM = Premium,
		CashPremium = Premium,
		Gold = Premium,
	}
}
