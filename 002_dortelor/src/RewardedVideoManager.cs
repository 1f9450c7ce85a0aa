using System;
using System.Collections.Generic;
using SportsData;

/// <summary>
/// Rewards the player gets from rewarded videos and other third-party offers.
/// </summary>
public class RewardedVideoManager
{
	private static RewardedVideoManager _instance;

	public static RewardedVideoManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new RewardedVideoManager();
			return _instance;
		}
	}

	/// <summary>
	/// The reward as the rewards screen shows it.
	/// </summary>
	public static GeneralReward CreateGeneralRewardForVideo(RewardData reward)
	{
		var generalReward = new GeneralReward();

		switch (reward.RewardType)
		{
			case RewardType.Currency:
				generalReward.Currency = new Dictionary<CurrencyType, int>(((CurrencyRewardData)reward).Reward);
				break;
			case RewardType.Energy:
				var energy = ((EnergyRewardData)reward).Reward;
				generalReward.Energy = new Dictionary<EnergyType, int> { { energy.EnergyType, energy.EnergyIncrement } };
				break;
			case RewardType.CardPack:
				generalReward.CardPackType = ((CardPackRewardData)reward).PackType;
				break;
			case RewardType.Player:
				generalReward.TemplateCardIDs = new List<string> { ((PlayerRewardData)reward).TemplateId };
				break;
		}

		return generalReward;
	}

	/// <summary>
	/// Presents the rewards waiting in GeneralRewardManager.
	/// </summary>
	public void PresentRewards(Action<UIScreen> cb)
	{
		ScreenManager.Instance.PresentGeneralRewards(null, false, cb);
	}
}
