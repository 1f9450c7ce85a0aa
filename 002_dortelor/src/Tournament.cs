using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using SportsData;

/// <summary>
/// A tournament of the player's game state (TournamentStates), read by its key each time.
/// </summary>
public class Tournament : ITournament
{
	/// <summary>
	/// The player's place in each tournament (by key) as the server last gave it.
	/// </summary>
	private static readonly Dictionary<string, int> _places = new Dictionary<string, int>();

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
	/// Asks the server for the player's place in the tournament (its reward tier), then calls done.
	/// </summary>
	public IEnumerator UpdateRewardTier(Action done)
	{
		yield return SkyApiSports.GetRewardTier(Manager<GameStateManager>.Instance.GetLocalTeamId(), _key, (error, response) =>
		{
			if (error == 0)
			{
				_places[_key] = (int)response["Rank"];
			}
		});
		if (done != null)
		{
			done();
		}
	}

	/// <summary>
	/// With currentTierOnly, the tier of the player's place as the server last gave it
	/// (UpdateRewardTier): the one with the highest first place not below it; empty while unknown.
	/// </summary>
	public List<GeneralRewardBase> GetRewardTierRewards(bool currentTierOnly)
	{
		List<GeneralRewardBase> rewards = new List<GeneralRewardBase>();
		int place = 0;
		if (currentTierOnly && !_places.TryGetValue(_key, out place))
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
		if (currentTierOnly)
		{
			return rewards.Where(r => r.MinTier <= place).OrderByDescending(r => r.MinTier).Take(1).ToList();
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
