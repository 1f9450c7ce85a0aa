using System.Collections.Generic;
using dalnevex.soccer;
using SportsData;

/// <summary>
/// A tournament of the player's game state (TournamentStates), read by its key each time.
/// </summary>
public class Tournament : ITournament
{
	private readonly string _key;

	public Tournament(string key)
	{
		_key = key;
	}

	public string Id
	{
		get { return _key; }
	}

	private TournamentState State
	{
		get { return Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User).GetDocument<TournamentStates>()[_key]; }
	}

	public int TotalPoints
	{
		get { return State.Points; }
	}

	/// <summary>
	/// The player's place tier is the leaderboard's, which the game state does not hold, so with
	/// currentTierOnly the list is empty.
	/// </summary>
	public List<GeneralRewardBase> GetRewardTierRewards(bool currentTierOnly)
	{
		List<GeneralRewardBase> rewards = new List<GeneralRewardBase>();
		if (currentTierOnly)
		{
			return rewards;
		}

		TournamentSnapshotData snapshot = State.TournamentSnapshotData;
		foreach (KeyValuePair<string, LadderReward> tier in snapshot.PlaceRewards)
		{
			TournamentReward reward = new TournamentReward(snapshot.Title, tier.Value);
			reward.RewardTierKey = tier.Key;
			reward.MinTier = FirstPlace(tier.Key);
			rewards.Add(reward);
		}
		return rewards;
	}

	/// <summary>
	/// Each milestone's target is its achievement's data; it is Claimed once claimed, Claimable
	/// once achieved, else InProgress.
	/// </summary>
	public List<GeneralRewardBase> GetMilestoneRewards()
	{
		List<GeneralRewardBase> rewards = new List<GeneralRewardBase>();
		TournamentState state = State;
		AchievementTuningData milestones = state.TournamentSnapshotData.ProgressionRewards;
		if (milestones == null || milestones.Achievements == null)
		{
			return rewards;
		}

		foreach (KeyValuePair<string, AchievementReward> milestone in milestones.Achievements)
		{
			TournamentReward reward = new TournamentReward(state.TournamentSnapshotData.Title, milestone.Value.Reward);
			reward.MilestoneId = milestone.Key;
			reward.CurrentPoint = state.Points;
			reward.TargetPoint = milestone.Value.Data != null && milestone.Value.Data.Type == Newtonsoft.Json.Linq.JTokenType.Integer ? (int)milestone.Value.Data : 0;
			if (state.AchievementState.HasClaimed(milestone.Key))
			{
				reward.State = GeneralRewardState.Claimed;
			}
			else if (state.AchievementState.HasAchieved(milestone.Key))
			{
				reward.State = GeneralRewardState.Claimable;
			}
			else
			{
				reward.State = GeneralRewardState.InProgress;
			}
			rewards.Add(reward);
		}
		return rewards;
	}

	/// <summary>
	/// The first place of a tier key ("1", "2-5", "6+"): its leading number.
	/// </summary>
	private static int FirstPlace(string tierKey)
	{
		int value = 0;
		int i = 0;
		while (i < tierKey.Length && char.IsDigit(tierKey[i]))
		{
			value = value * 10 + (tierKey[i] - '0');
			i++;
		}
		return i > 0 ? value : int.MaxValue;
	}
}
