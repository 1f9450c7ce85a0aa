/*
 * Fills a store tile from joined pack data: localized texts, then one pack per button by index,
 * each button getting a purchase item component that its tap hands to the store. InitializeData
 * must run before TutorialPurchase, which reuses the item recorded for a pack id or makes one on
 * the tile itself.
 */
using System.Collections.Generic;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A card pack tile of the store: one title and description over one or more packs (a joined
/// group), each bought with its own button and price.
/// </summary>
public class JoinedCardPack : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI title;
	[SerializeField] private TextMeshProUGUI description;
	[SerializeField] private TextMeshProUGUI notice;
	[SerializeField] private List<Button> packButtons = new List<Button>();

	private const string LOC_CATEGORY = "Store Items";

	private UIScreen_Store _store;
	private IStoreContents _storeContents;
	private readonly List<IAPUICardPackItem> _items = new List<IAPUICardPackItem>();

	public void InitializeData(CardPackJoinedData joinedData, CardPackStoreItemDict storeItems, UIScreen_Store store, IStoreContents storeContents)
	{
		_store = store;
		_storeContents = storeContents;
		// Drops the records of an earlier fill so TutorialPurchase finds only this fill's packs.
		_items.Clear();

		if (title != null)
		{
			title.text = LocalizationHelper.Localize(joinedData.TitleLocKey, LOC_CATEGORY);
		}
		if (description != null)
		{
			description.text = LocalizationHelper.Localize(joinedData.DescLocKey, LOC_CATEGORY);
		}
		if (notice != null)
		{
			notice.gameObject.SetActive(!string.IsNullOrEmpty(joinedData.Notice));
			if (!string.IsNullOrEmpty(joinedData.Notice))
			{
				notice.text = LocalizationHelper.Localize(joinedData.Notice, LOC_CATEGORY);
			}
		}

		for (int i = 0; i < packButtons.Count; i++)
		{
			// Buttons past the last pack are hidden; with three buttons and two packs, the third
			// is off.
			bool used = joinedData.Packs != null && i < joinedData.Packs.Count;
			packButtons[i].gameObject.SetActive(used);
			if (!used)
			{
				continue;
			}

			string packId = joinedData.Packs[i];
			IAPUICardPackItem item = CreateItem(packButtons[i].gameObject, packId);
			CardPackStoreItem storeItem;
			if (storeItems != null && storeItems.TryGetValue(packId, out storeItem) && storeItem.Price != null)
			{
				TextMeshProUGUI price = packButtons[i].GetComponentInChildren<TextMeshProUGUI>(true);
				// Each entry overwrites the label, so a price in several currencies shows the
				// amount of the last one enumerated.
				foreach (KeyValuePair<CurrencyType, int> cost in storeItem.Price)
				{
					if (price != null)
					{
						price.text = cost.Value.ToString();
					}
				}
			}

			packButtons[i].onClick.RemoveAllListeners();
			// item is declared inside the loop, so each button's listener keeps its own pack.
			packButtons[i].onClick.AddListener(() => _store.IAPItemClicked(item));
		}
	}

	/// <summary>
	/// Buys the tutorial's pack through the store, as a tap on it would.
	/// </summary>
	public void TutorialPurchase(string packId)
	{
		IAPUICardPackItem item = _items.Find(x => x.cardPackType == packId);
		if (item == null)
		{
			item = CreateItem(gameObject, packId);
		}
		_store.IAPItemClicked(item);
	}

	private IAPUICardPackItem CreateItem(GameObject host, string packId)
	{
		IAPUICardPackItem item = host.AddComponent<IAPUICardPackItem>();
		item.Initialize(_store, StoreIAPTabType.CardPacks);
		item.cardPackType = packId;
		// The reward bundle comes from the store contents, so _storeContents must be set before
		// any item is made.
		item.rewardBundleType = _storeContents.GetRewardBundleTypeForCardPack(packId);
		_items.Add(item);
		return item;
	}
}
