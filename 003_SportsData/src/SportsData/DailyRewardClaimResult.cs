namespace SportsData
{
	/// <summary>
	/// Whether the daily reward can be claimed now.
	/// </summary>
	public enum DailyRewardClaimResult
	{
		OK,
		ErrorRewardClaimed,
		ErrorRewardExpired,
	}
}
