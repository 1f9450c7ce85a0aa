using System.Collections.Generic;

/// <summary>
/// One running tournament as the tournament screens show it.
/// </summary>
public interface ITournament
{
	string Id { get; }
	int TotalPoints { get; }
	/// <summary>
	/// The place rewards, one entry per tier; with currentTierOnly, only the tier the player is in
	/// (empty while the player's standing is not known).
	/// </summary>
	List<GeneralRewardBase> GetRewardTierRewards(bool currentTierOnly);
	/// <summary>
	/// The point milestones with their progress.
	/// </summary>
	List<GeneralRewardBase> GetMilestoneRewards();
}
