using System;
using System.Collections.Generic;
using dalnevex.soccer;
using dortelor.tech.ui;
using SportsData;

/// <summary>
/// Rewarded videos: plays a video from the first network that has one ready (the reward itself
/// arrives from the server and is presented through GeneralRewardManager), and turns a video
/// reward into the reward the rewards screen shows.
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

	private IEnumerable<RewardedVideoProvider> Providers
	{
		get
		{
			yield return BBSponsorPay.Instance;
			yield return BBTapjoy.Instance;
		}
	}

	/// <summary>
	/// Starts a video for rewardType when a network has one ready; otherwise asks the networks for
	/// one and tells the player none is available now. onStarted gets whether a video started.
	/// </summary>
	public void ShowVideo(string rewardType, Action<bool> onStarted)
	{
		foreach (RewardedVideoProvider provider in Providers)
		{
			if (provider.VideoStatus == RewardedVideoProvider.VideoStates.Ready)
			{
				SportsData.Analytics.AddEventDataString("Provider", provider.ProviderName);
				SportsData.Analytics.SendEventWithDefaults("client.rewardedvideo.start." + rewardType);
				provider.StartVideo();
				if (onStarted != null)
					onStarted(true);
				return;
			}
		}

		foreach (RewardedVideoProvider provider in Providers)
		{
			provider.CheckVideoStatus(rewardType);
		}

		EventManager.Raise(new ShowMessageBoxEvent(new MessageBoxConfig(
			"Message Boxes/NO_VIDEO_AVAILABLE_TITLE", "Message Boxes/NO_VIDEO_AVAILABLE_TEXT",
			MessageBoxConfig.ButtonConfig.Accept, messageName: "DialogNoVideoAvailable").LocalizeText()));
		if (onStarted != null)
			onStarted(false);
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
