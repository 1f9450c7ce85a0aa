using System.Collections.Generic;
using dortelor.tech;
using SportsData;
using TMPro;
using UnityEngine;

/// <summary>
/// The result of training or combining a player: the card, now showing the player after the
/// upgrade, and how much the player's skill rose. Continue returns to the upgrade screen with the
/// card.
/// </summary>
public class UIScreen_PlayerResults : UIScreen
{
	public enum UpgradeType
	{
		Train,
		Combine,
	}

	public class SetupParams : IModel
	{
		public string Id { get; set; }

		public PlayerCardView Card;
		public UpgradeType Type;
		/// <summary>
		/// The player before the upgrade.
		/// </summary>
		public PlayerData SelectedBasePlayer;
		/// <summary>
		/// The player after the upgrade.
		/// </summary>
		public PlayerData SelectedFinalPlayer;
		/// <summary>
		/// The card used up by a combine.
		/// </summary>
		public PlayerData CombinedPlayer;
		/// <summary>
		/// The cards used up by a training, and the experience each gave.
		/// </summary>
		public List<InventoryItemData> FodderItems;
		public hhDictionary<string, int> ItemXP;

		public SetupParams(PlayerCardView card)
		{
			Id = "PlayerResultsSetupParams";
			Card = card;
		}
	}

	[SerializeField] private CardProxy cardProxy;
	[SerializeField] private TextMeshProUGUI skillGainLabel;
	[SerializeField] private TextMeshProUGUI xpGainLabel;

	protected override void OnSetup(IModel model, bool cachedModel)
	{
		SetupParams setupParams = (SetupParams)model;
		if (setupParams.Card == null)
		{
			return;
		}

		CardProxy previousProxy = setupParams.Card.GetComponentInParent<CardProxy>();
		if (previousProxy != null && previousProxy != cardProxy)
		{
			previousProxy.ReleaseDockedCard();
		}
		cardProxy.DockCard(setupParams.Card, CardTypes.CardSize.Large);
		setupParams.Card.UpdateView(setupParams.SelectedFinalPlayer, null);

		int gain = 0;
		if (setupParams.SelectedBasePlayer != null && setupParams.SelectedFinalPlayer != null)
		{
			gain = Mathf.RoundToInt((float)(setupParams.SelectedFinalPlayer.GetSkillValue() - setupParams.SelectedBasePlayer.GetSkillValue()));
		}
		if (skillGainLabel != null)
		{
			skillGainLabel.text = "+" + gain;
		}

		if (xpGainLabel != null)
		{
			int xp = 0;
			if (setupParams.ItemXP != null)
			{
				foreach (KeyValuePair<string, int> item in setupParams.ItemXP)
				{
					xp += item.Value;
				}
			}
			xpGainLabel.gameObject.SetActive(setupParams.Type == UpgradeType.Train);
			xpGainLabel.text = "+" + xp;
		}
	}

	public override void OnTransitionInComplete()
	{
		base.OnTransitionInComplete();
		SetupParams setupParams = GetCachedModel<SetupParams>();
		if (setupParams != null && setupParams.Card != null)
		{
			setupParams.Card.PlayExplosiveEffect();
		}
	}

	/// <summary>
	/// Back to the upgrade screen, which takes the card over.
	/// </summary>
	public void OnContinue()
	{
		ScreenManager.Instance.GoBackToScreen(Scenes.Upgrade);
	}

	public override void BackButtonSelected()
	{
		OnContinue();
	}
}
