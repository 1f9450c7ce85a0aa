/*
 * Reads store catalogs out of the game state manager's price tuning for the store screens. The
 * premium and cash in-app stores are keyed first by the current billing platform name, then by
 * item type. An item id is mapped to a catalog key, and the catalog entry gets its icon filled in
 * from its reward amount before it is returned. Card packs resolve their reward bundle through the
 * home team proxy's tuning, purchase bonuses come from that proxy's purchase history, and energy
 * items come from a separate table.
 */
using System.Collections.Generic;
using SportsData;
using dalnevex.soccer;

public class StoreContents : IStoreContents {
    public StoreContents () {

    }

    public string[] GetPremiumStoreIds () {
        string platformName = Unibiller.BillingPlatform.ToString();
        // The platform enum's name is the key, so the tuning needs an entry under exactly that
        // name for the running platform; no fallback is tried.
        IAPStoreDataDict iapDict = GameStateManager.Instance.tuning.prices.IAPStores[platformName];
        return iapDict[IAPStoreItemType.Premium].ItemsOrder.ToArray ();
    }

    public IAPStoreItem GetPremiumIAP (string itemId) {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateManager gamestate = Manager<GameStateManager>.Instance;
        string platformName = Unibiller.BillingPlatform.ToString();
        IAPStoreDataDict iapDict = gamestate.tuning.prices.IAPStores[platformName];
        // Store item ids and catalog keys differ: the store's map turns the id into the key used
        // in the shared item table.
        string itemKey = iapDict[IAPStoreItemType.Premium].IdToItemNameMap[itemId];
        IAPStoreItem itemData = gamestate.tuning.prices.IAPStoreItems[itemKey];

        string atlasName, spriteName;
        // The premium reward amount picks the icon, so a larger pack can show a bigger sprite. Image
        // and Atlas are written onto the object taken from the shared catalog.
        gamestate.tuning.clientdisplay.GetCurrencyVisual (CurrencyType.Premium, itemData.Reward.Currency[CurrencyType.Premium], out atlasName, out spriteName);
        itemData.Image = spriteName;
        itemData.Atlas = atlasName;
        return itemData;
    }

    public string[] GetSecondaryStoreIds()
    {
        string platformName = Unibiller.BillingPlatform.ToString();
        IAPStoreDataDict iapDict = GameStateManager.Instance.tuning.prices.IAPStores[platformName];
        return iapDict[IAPStoreItemType.Cash].ItemsOrder.ToArray ();
    }

    public IAPStoreItem GetSecondaryIAP (string itemId) {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        GameStateManager gamestate = Manager<GameStateManager>.Instance;
        string platformName = Unibiller.BillingPlatform.ToString();
        IAPStoreDataDict iapDict = gamestate.tuning.prices.IAPStores[platformName];
        string itemKey = iapDict[IAPStoreItemType.Cash].IdToItemNameMap[itemId];
        IAPStoreItem itemData = gamestate.tuning.prices.IAPStoreItems[itemKey];

        string atlasName, spriteName;
        // Cash packs pick their icon from the MatchCreditsPremium reward, not Premium, and like
        // the premium path they write Image and Atlas onto the shared catalog object.
        gamestate.tuning.clientdisplay.GetCurrencyVisual (CurrencyType.MatchCreditsPremium, itemData.Reward.Currency[CurrencyType.MatchCreditsPremium], out atlasName, out spriteName);
        itemData.Image = spriteName;
        itemData.Atlas = atlasName;

        return itemData;
    }


    public CardPackStoreItemDict GetNewCardPackStoreItems () {
        return GameStateManager.Instance.tuning.prices.CardPackStore.NewCardPackStoreItems;
    }

    public List<CardPackJoinedData> GetCardPackStoreIds ()
    {
        return GameStateManager.Instance.tuning.prices.CardPackStore.PackItemsOrder;
    }

    public RewardBundleTypes GetRewardBundleTypeForCardPack(string itemId)
    {
        CardPackStoreItemDict newCardPackStoreItems = GetNewCardPackStoreItems ();
        GameStateProxy gameStateProxy = GameStateManager.Instance.GetGameStateProxy (TeamType.HomeTeam);
        // The bundle type name is read from the manager's tuning but looked up in the home team
        // proxy's tuning; when that table lacks it, the assert message names the item id and the
        // bundle type.
        Debug.Assert (gameStateProxy.tuning.prices.RewardBundleTypes.ContainsKey(newCardPackStoreItems[itemId].RewardBundleType), 
            "Reward bundle type not in reward bundle dictionary! " + itemId + " " + newCardPackStoreItems[itemId].RewardBundleType);
        return gameStateProxy.tuning.prices.RewardBundleTypes[newCardPackStoreItems[itemId].RewardBundleType];
    }

    public PurchasableItem GetPurchasableItem(string itemId)
    {
        return Unibiller.GetPurchasableItemByLocalId (itemId);
    }

    public PurchaseBonus GetPurchaseBonus()
    {
        GameStateManager gamestate = GameStateManager.Instance;
        GameStateProxy gameStateProxy = gamestate.GetGameStateProxy (TeamType.HomeTeam);
        // The active bonus is worked out from both the tuning and the home team's purchase
        // history.
        return TransformApi.GetActivePurchaseBonus(gameStateProxy.tuning, gameStateProxy.purchaseHistoryData);
    }

    public IAPStoreDataDict GetEnergyBonus()
    {
        string platformName = Unibiller.BillingPlatform.ToString();
        return GameStateManager.Instance.tuning.prices.IAPStores[platformName];
    }

    public string[] GetEnergyStoreIds()
    {
        // Energy items come from their own table, which is not keyed by billing platform.
        EnergyStoreData itemSet = GameStateManager.Instance.tuning.prices.EnergyStoreImproved;
        return itemSet.ItemsOrder.ToArray ();
    }

    public EnergyStoreItem GetEnergyStoreItem(string itemId)
    {
        EnergyStoreData itemSet = GameStateManager.Instance.tuning.prices.EnergyStoreImproved;
        return itemSet.EnergyStoreItems[itemId];
    }
}
