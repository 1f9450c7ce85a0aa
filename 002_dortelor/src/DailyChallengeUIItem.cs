using System;
using System.Collections.Generic;
using ClientInterfaces;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the daily challenges screen: the challenge's text (its "[x]" the stat amount, its
/// "[y]" the Y value), its progress, and Claim and Swap buttons that show while the challenge can
/// be claimed or swapped. Claiming presents the reward; swapping replaces the challenge with a new
/// one and tells the screen.
/// </summary>
public class DailyChallengeUIItem : MonoBehaviour
{
	private const string LOCALIZATION_CATEGORY = "Daily Challenges";

	[SerializeField] private TextMeshProUGUI description;
	[SerializeField] private TextMeshProUGUI progress;
	[SerializeField] private GameObject specialBadge;
	[SerializeField] private GameObject claimedCover;
	[SerializeField] private Button claimButton;
	[SerializeField] private Button swapButton;

	private IDailyChallengeInstance _challenge;
	private Action<GameObject> _onSwapped;

	public void FirstSetup(IDailyChallengeInstance challenge, Action<GameObject> onSwapped)
	{
		_challenge = challenge;
		_onSwapped = onSwapped;

		if (claimButton != null)
		{
			claimButton.onClick.RemoveAllListeners();
			claimButton.onClick.AddListener(OnClaimClicked);
		}
		if (swapButton != null)
		{
			swapButton.onClick.RemoveAllListeners();
			swapButton.onClick.AddListener(OnSwapClicked);
		}
		Refresh();
	}

	/// <summary>
	/// Shows the challenge's current state again.
	/// </summary>
	public void Refresh()
	{
		if (_challenge == null)
		{
			return;
		}

		DailyChallengeViewInstance view = _challenge.GetVisualData();
		if (description != null)
		{
			description.text = LocalizationHelper.Localize(view.Description, LOCALIZATION_CATEGORY).Replace("[x]", view.StatDelta.ToString()).Replace("[y]", view.YReplacementString);
		}
		if (progress != null)
		{
			progress.text = view.CompleteFraction;
		}
		if (specialBadge != null)
		{
			specialBadge.SetActive(view.IsSpecial);
		}
		if (claimedCover != null)
		{
			claimedCover.SetActive(view.Claimed);
		}
		if (claimButton != null)
		{
			claimButton.gameObject.SetActive(_challenge.IsClaimable());
		}
		if (swapButton != null)
		{
			swapButton.gameObject.SetActive(_challenge.IsSwappable());
		}
	}

	/// <summary>
	/// Lets go of the challenge and hides the row.
	/// </summary>
	public void Reset()
	{
		_challenge = null;
		_onSwapped = null;
		gameObject.SetActive(false);
	}

	public void OnClaimClicked()
	{
		if (_challenge == null || !_challenge.IsClaimable())
		{
			return;
		}

		GeneralReward reward = _challenge.ClaimChallengeReward();
		Refresh();
		if (reward != null)
		{
			ScreenManager.Instance.PresentGeneralRewards(new List<GeneralReward> { reward });
		}
	}

	public void OnSwapClicked()
	{
		if (_challenge == null || !_challenge.IsSwappable())
		{
			return;
		}

		_challenge = _challenge.SwapChallenge();
		Refresh();
		if (_onSwapped != null)
		{
			_onSwapped(gameObject);
		}
	}
}
