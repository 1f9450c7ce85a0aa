namespace SportsData
{
	/// <summary>
	/// How a player card was created.
	/// </summary>
	public enum PlayerCreationType
	{
		Default = 0,
		TournamentLeaderboardReward,
		TournamentMilestoneReward,
		TournamentPurchase,
	}
}
