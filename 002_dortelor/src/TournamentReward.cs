using SportsData;

/// <summary>
/// A reward of a tournament (a place tier or a point milestone) as the reward lists show it.
/// </summary>
public class TournamentReward : GeneralRewardBase
{
	public TournamentReward(string tournamentName, LadderReward reward)
	{
		TournamentName = tournamentName;
		Title = reward.Title;
		CreateRewards(reward);
	}
}
