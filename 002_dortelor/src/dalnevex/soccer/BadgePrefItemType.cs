/*
 * Badge preference keys numbered 0 to 7; Count is 8, the number of items declared before it.
 */
namespace dalnevex.soccer
{
	public enum BadgePrefItemType
	{
		ViewedPlayers = 0,
		TrophyRewardCount = 1,
		TournamentRewardCount = 2,
		TournamentActiveCount = 3,
		ViewedSwap = 4,
		ViewedCombine = 5,
		ViewedNewCupGroups = 6,
		CountryCounts = 7,
		Count = 8,
	}
}
