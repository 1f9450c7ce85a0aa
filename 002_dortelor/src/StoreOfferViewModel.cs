/*
 * Fills a pooled store entry or the offer dialog from an IStoreOffer. Setup reads the view data,
 * cost and reward pool once. Update refreshes the countdown every frame while a model is set, and
 * OnClickPurchase runs the purchase. Clearing the model stops the countdown and makes purchase
 * clicks do nothing; recycling and closing both clear it.
 */
using System;
using System.Collections.Generic;
using ClientInterfaces;
using dalnevex.soccer;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one store offer: title, description, the rewards of its pool, its price on the purchase
/// button and, for an offer that ends, the time left. Used pooled in the store and as the offer
/// dialog (with its close button).
/// </summary>
public class StoreOfferViewModel : UI_Custom_Modal_Dialog
{
	/// <summary>
	/// Category under which the title, description and button terms are looked up.
	/// </summary>
	const string LOC_CATEGORY = "Special Offers";

	[SerializeField] private TextMeshProUGUI Title;
	[SerializeField] private TextMeshProUGUI Desc;
	[SerializeField] private Button PurchaseButton;
	[SerializeField] private TextMeshProUGUI Price;
	[SerializeField] private TextMeshProUGUI ButtonText;
	[SerializeField] private GameObject CashObject;
	[SerializeField] private GameObject GoldObject;
	[SerializeField] private GameObject ExpirationTimeLabel;
	[SerializeField] private TextMeshProUGUI ExpirationTime;
	[SerializeField] private PoolDisplayWidget poolWidget;
	[SerializeField] private Button CloseButton;

	private IStoreOffer _Model;
	private OfferViewInstance _OfferView;
	/// <summary>
	/// Blocks a second purchase while one is pending; Setup and the purchase callback reset it.
	/// </summary>
	private bool _isPurchasing;

	/// <summary>
	/// Pool callbacks: a created instance starts hidden, a spawned one is shown, and a recycled one
	/// is hidden and cleared so its old offer stops driving Update.
	/// </summary>
	public static void sOnOfferCreate(Component component)
	{
		component.gameObject.SetActive(false);
	}

	public static void sOnOfferSpawn(Component component)
	{
		component.gameObject.SetActive(true);
	}

	public static void sOnOfferRecycle(Component component)
	{
		component.gameObject.SetActive(false);
		((StoreOfferViewModel)component).Clear();
	}

	public void Setup(IStoreOffer offer, bool showCloseButton = false)
	{
		_Model = offer;
		_OfferView = offer.GetViewData();
		_isPurchasing = false;

		if (CloseButton != null)
		{
			CloseButton.gameObject.SetActive(showCloseButton);
		}
		if (Title != null)
		{
			Title.text = _OfferView.TitleLoc.Localize(LOC_CATEGORY);
		}
		if (Desc != null)
		{
			TimeSpan span = new TimeSpan(offer.GetFrequency());
			// "[x]" is replaced by the frequency's whole hours, e.g. 1 day 6 hours 40 minutes
			// gives 30, with the minutes dropped.
			Desc.text = _OfferView.DescLoc.Localize(LOC_CATEGORY).Replace("[x]", (span.Days * 24 + span.Hours).ToString());
		}
		if (ButtonText != null)
		{
			ButtonText.text = _OfferView.BuyButtonText.Localize(LOC_CATEGORY);
		}
		UpdatePrice(offer.GetItemCost());

		string rewardPool = offer.GetRewardPool();
		if (poolWidget != null && !string.IsNullOrEmpty(rewardPool))
		{
			poolWidget.ResetAnimation();
			poolWidget.DisplayItems(rewardPool, _OfferView.PoolAnimation, _OfferView.TounamentId);
		}
	}

	/// <summary>
	/// USD first, then Gold, then Cash; only Gold and Cash show an icon.
	/// </summary>
	private void UpdatePrice(Dictionary<CurrencyType, string> cost)
	{
		// Both icons are hidden first, so a USD price or a missing cost shows no icon. Only the
		// first currency found is shown, e.g. {Gold: "50", Cash: "200"} shows 50 with the gold
		// icon.
		if (GoldObject != null) GoldObject.SetActive(false);
		if (CashObject != null) CashObject.SetActive(false);
		if (Price == null || cost == null)
		{
			return;
		}

		string text;
		if (cost.TryGetValue(CurrencyType.USD, out text))
		{
			Price.text = text;
		}
		else if (cost.TryGetValue(CurrencyType.Gold, out text))
		{
			Price.text = text;
			if (GoldObject != null) GoldObject.SetActive(true);
		}
		else if (cost.TryGetValue(CurrencyType.Cash, out text))
		{
			Price.text = text;
			if (CashObject != null) CashObject.SetActive(true);
		}
	}

	public void Clear()
	{
		_Model = null;
		_OfferView = null;
		if (poolWidget != null)
		{
			poolWidget.ResetAnimation();
		}
	}

	void Update()
	{
		if (_Model == null || ExpirationTimeLabel == null)
		{
			return;
		}

		DateTime expireTime = _Model.GetOfferExpireTime();
		// The label is hidden when the expiry is DateTime.MinValue. The time left is measured from
		// server time, and the formatter shows a passed expiry as zero.
		ExpirationTimeLabel.SetActive(expireTime != DateTime.MinValue);
		if (expireTime != DateTime.MinValue && ExpirationTime != null)
		{
			ExpirationTime.text = TimeSpanFormatHelper.Format(expireTime - ServerTime.UtcNow);
		}
	}

	public void OnClickClose()
	{
		AudioController.Play("Button_Close");
		Clear();
		Close();
	}

	/// <summary>
	/// Buys the offer: the price is checked first, then PurchaseManager claims it; on success the
	/// transaction goes to the server and the rewards are presented.
	/// </summary>
	public void OnClickPurchase()
	{
		if (_Model == null || _isPurchasing)
		{
			return;
		}

		AudioController.Play("Button_Claim");
		// The check compares the view data's Price with the user's balance; a null price skips it.
		CurrencyDict price = _OfferView.Price;
		CurrencyDict balance = Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User).GetDocument<UserData>().currency.balance;
		if (price != null && !balance.SufficientFunds(price))
		{
			ModalDialogManager.Instance.ShowInsufficientFundsDialog(price);
			return;
		}

		_isPurchasing = true;
		// Input stays off until the callback runs, and both success and failure restore it and
		// clear _isPurchasing.
		ScreenManager.Instance.ToggleGlobalInput(false);
		// The title is localized now because the callback runs later, when Clear may already have
		// nulled _OfferView.
		string title = _OfferView.TitleLoc.Localize(LOC_CATEGORY);
		PurchaseManager.Instance.PurchaseStoreOffer(_Model, true, (success, reward) =>
		{
			_isPurchasing = false;
			ScreenManager.Instance.ToggleGlobalInput(true);
			if (!success)
			{
				return;
			}

			Manager<GameStateManager>.Instance.SendCurrentTransactionToServer("ClaimStoreOffer", true);
			reward.Title = title;
			// Dropping the model stops the countdown and ignores further purchase clicks on this
			// view.
			_Model = null;
			// Only the dialog form, recognised by its visible close button, closes itself; a store
			// entry stays.
			if (IsShown && CloseButton != null && CloseButton.gameObject.activeSelf)
			{
				Close();
			}
			ScreenManager.Instance.PresentGeneralRewards(new List<GeneralReward> { reward });
		});
	}
}
