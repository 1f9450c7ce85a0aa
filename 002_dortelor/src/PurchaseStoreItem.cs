using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tile of a currency pack sold through the app store: shows the amount, price, picture and
/// notice, and makes the tile's button buy it through the store screen.
/// </summary>
public class PurchaseStoreItem : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI amountLabel;
	[SerializeField] private TextMeshProUGUI priceLabel;
	[SerializeField] private TextMeshProUGUI noticeLabel;
	[SerializeField] private GameObject noticeContainer;
	[SerializeField] private Image icon;

	/// <summary>
	/// Returns the tile's store item, which the click hands to the store.
	/// </summary>
	public IAPUICurrencyItem Setup(UIScreen_Store store, CurrencyType currencyType, PurchasableItem item, string price, IAPStoreItem itemTuning, Sprite sprite, string notice)
	{
		IAPUICurrencyItem currencyItem = gameObject.GetComponent<IAPUICurrencyItem>();
		if (currencyItem == null)
		{
			currencyItem = gameObject.AddComponent<IAPUICurrencyItem>();
		}
		currencyItem.Initialize(store, currencyType == CurrencyType.Premium ? StoreIAPTabType.PremiumCurrency : StoreIAPTabType.SecondaryCurrency);
		currencyItem.item = item;

		if (amountLabel != null)
		{
			int amount = 0;
			if (itemTuning.Reward != null && itemTuning.Reward.Currency != null)
			{
				itemTuning.Reward.Currency.TryGetValue(currencyType, out amount);
			}
			amountLabel.text = amount.ToString();
		}
		if (priceLabel != null)
		{
			priceLabel.text = price;
		}
		if (icon != null && sprite != null)
		{
			icon.sprite = sprite;
		}

		bool hasNotice = !string.IsNullOrEmpty(notice);
		if (noticeContainer != null)
		{
			noticeContainer.SetActive(hasNotice);
		}
		if (noticeLabel != null && hasNotice)
		{
			noticeLabel.text = LocalizationHelper.Localize(notice, "Store Items");
		}

		Button button = GetComponent<Button>();
		if (button != null)
		{
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => store.IAPItemClicked(currencyItem));
		}
		return currencyItem;
	}
}
