namespace SportsData
{
	/// <summary>
	/// Statistic an offer display condition reads. No caller names a member.
	/// </summary>
	public enum OfferStat
	{
	}
}
