using System;
using System.Collections.Generic;
using SportsData;

/// <summary>
/// Holds the rewards waiting to be presented to the player, oldest first.
/// </summary>
public class GeneralRewardManager
{
	private static GeneralRewardManager _instance;

	public static GeneralRewardManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new GeneralRewardManager();
			return _instance;
		}
	}

	private List<GeneralReward> _rewards = new List<GeneralReward>();

	public List<GeneralReward> Rewards
	{
		get { return _rewards; }
	}

	public void Add(GeneralReward reward)
	{
		_rewards.Add(reward);
	}

	/// <summary>
	/// Drops the waiting rewards that match; returns how many.
	/// </summary>
	public int RemoveAll(Predicate<GeneralReward> match)
	{
		return _rewards.RemoveAll(match);
	}
}
