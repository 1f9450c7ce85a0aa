using System;
using System.Collections.Generic;
using SportsData;
using TMPro;
using UnityEngine;

/// <summary>
/// Presents rewards the player got, one after another: each reward's title over its contents
/// (currency, energy, cards). Continue moves to the next reward; after the last one the screen's
/// next screen is shown (NextScreen, else the previous screen).
/// </summary>
public class UIScreen_GeneralRewards : UIScreen
{
	public class SetupParams : IModel
	{
		public string Id { get; set; }

		public List<GeneralReward> Rewards;
		public Action NextScreen;

		public SetupParams()
		{
			Id = "GeneralRewardsSetupParams";
		}
	}

	[SerializeField] private TextMeshProUGUI titleLabel;
	[SerializeField] private StoreOfferSpotViewModel rewardView;

	private int _rewardIndex;

	private GeneralReward CurrentReward
	{
		get
		{
			SetupParams model = GetCachedModel<SetupParams>();
			return model != null && model.Rewards != null && _rewardIndex < model.Rewards.Count ? model.Rewards[_rewardIndex] : null;
		}
	}

	protected override void OnSetup(IModel model, bool cachedModel)
	{
		SetupParams setupParams = (SetupParams)model;
		if (setupParams.Rewards == null)
		{
			setupParams.Rewards = new List<GeneralReward>(GeneralRewardManager.Instance.Rewards);
			GeneralRewardManager.Instance.Rewards.Clear();
		}
		_rewardIndex = 0;
		ShowCurrentReward();
	}

	private void ShowCurrentReward()
	{
		GeneralReward reward = CurrentReward;
		if (rewardView != null)
		{
			rewardView.Clear();
		}
		if (reward == null)
		{
			return;
		}

		if (titleLabel != null)
		{
			titleLabel.text = reward.Title;
		}
		if (rewardView != null)
		{
			rewardView.Setup(reward);
		}
		PlayAudio("RewardReveal");
	}

	/// <summary>
	/// The player's tap: the next reward, or, after the last, the next screen.
	/// </summary>
	public void OnContinue()
	{
		SetupParams model = GetCachedModel<SetupParams>();
		if (model == null)
		{
			return;
		}

		_rewardIndex++;
		if (model.Rewards != null && _rewardIndex < model.Rewards.Count)
		{
			ShowCurrentReward();
			return;
		}

		if (rewardView != null)
		{
			rewardView.Clear();
		}
		if (model.NextScreen != null)
		{
			model.NextScreen();
		}
		else if (!ScreenManager.Instance.TransitionToPreviousScreen())
		{
			ScreenManager.Instance.GoHome();
		}
	}

	public override void BackButtonSelected()
	{
		OnContinue();
	}
}
