/*
 * Read access to store catalog data: premium, secondary and energy ids with lookups by id, card
 * packs, purchasable items and bonuses.
 */
using System.Collections.Generic;

public interface IStoreContents
{
	string[] GetPremiumStoreIds();
	SportsData.IAPStoreItem GetPremiumIAP(string itemName);
	string[] GetSecondaryStoreIds();
	SportsData.IAPStoreItem GetSecondaryIAP(string itemName);
	string[] GetEnergyStoreIds();
	SportsData.EnergyStoreItem GetEnergyStoreItem(string itemId);
	SportsData.CardPackStoreItemDict GetNewCardPackStoreItems();
	/// <summary>
	/// Unlike the other id getters, card pack ids come as a List of joined data, not a string
	/// array.
	/// </summary>
	List<SportsData.CardPackJoinedData> GetCardPackStoreIds();
	SportsData.RewardBundleTypes GetRewardBundleTypeForCardPack(string itemId);
	PurchasableItem GetPurchasableItem(string itemId);
	SportsData.PurchaseBonus GetPurchaseBonus();
	SportsData.IAPStoreDataDict GetEnergyBonus();
}
