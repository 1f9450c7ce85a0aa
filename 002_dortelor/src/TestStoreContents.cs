/*
 * Supplies fixed, generated store data in place of real store contents, so store screens can be
 * exercised without live data. Premium and secondary currency items are built on demand from their
 * numeric ids. Card pack entries are generated from the pack count given to the constructor, and
 * each generated group points at the keys of the matching priced items. Energy items come from a
 * fixed id list that the lookup switch mirrors.
 */
using System;
using System.Collections.Generic;
using Unibill.Impl;
using SportsData;


public class TestStoreContents : IStoreContents
{
    private int cardPackCount;
    private static Dictionary<string,int> abn;

    /// <summary>
    /// The count decides how many card pack groups, and twice as many priced pack items, the card
    /// pack methods produce; zero or less gives empty results.
    /// </summary>
    public TestStoreContents(int numDebugPacks)
    {
        cardPackCount = numDebugPacks;
    }

    public String[] GetPremiumStoreIds()
    {
        return new string[] {"1", "2", "3", "4", "5", "6"};
    }


    /// <summary>
    /// The id must parse as an integer, or Int32.Parse throws; "3" gives 300 premium cash and image
    /// "currencypremium3".
    /// </summary>
    public IAPStoreItem GetPremiumIAP(String itemName)
    {
        IAPStoreItem itemData = new IAPStoreItem();
        itemData.Reward = new LadderReward();
        itemData.Reward.Currency = new Dictionary<CurrencyType, int>() { { CurrencyType.CashPremium, Int32.Parse(itemName) * 100 } };
        itemData.Image = "currencypremium" + itemName;
        itemData.Atlas = "IAPparts";
        return itemData;
    }



    public String[] GetSecondaryStoreIds()
    {
        return new string[] {"1", "2", "3", "4", "5", "6"};
    }
    /// <summary>
    /// Same scheme as the premium item, but pays secondary cash; "6" gives 600 and image
    /// "currencysecondary6".
    /// </summary>
    public IAPStoreItem GetSecondaryIAP(String itemName)
    {
        IAPStoreItem itemData = new IAPStoreItem();
        itemData.Reward = new LadderReward();
        itemData.Reward.Currency = new Dictionary<CurrencyType, int>() { { CurrencyType.CashSecondary, Int32.Parse(itemName) * 100 } };
        itemData.Image = "currencysecondary" + itemName;
        itemData.Atlas = "IAPparts";
        return itemData;
    }


    /// <summary>
    /// Each index adds two keyed entries, so a count of 3 yields six items; for i = 2, TestSingle2
    /// costs 3 and TestMulti2 costs 15 premium cash.
    /// </summary>
    public CardPackStoreItemDict GetNewCardPackStoreItems()
    {
        var packStore = new CardPackStoreItemDict();

        for(int i = 0; i < cardPackCount; i++)
        {
            packStore.Add("TestSingle" + i, new CardPackStoreItem { TitleLocKey = "TS" + i, DescLocKey = "TestSingle" + i, Price = new CurrencyDict { { CurrencyType.CashPremium, i + 1 } } });
            packStore.Add("TestMulti" + i, new CardPackStoreItem { TitleLocKey = "TM" + i, DescLocKey = "TestMulti" + i, Price = new CurrencyDict { { CurrencyType.CashPremium, (i + 1) * 5 } } });
        }

        return packStore;
    }

    /// <summary>
    /// Packs names the same TestSingle/TestMulti keys that GetNewCardPackStoreItems adds, which
    /// ties each group to its two priced items.
    /// </summary>
    public List<CardPackJoinedData> GetCardPackStoreIds()
    {
        var ret = new List<CardPackJoinedData>();

        for (int i = 0; i < cardPackCount; i++)
        {
            var pack = new CardPackJoinedData();
            pack.TitleLocKey = "TestCardPack" + i;
            pack.DescLocKey = "TestCardPackDesc" + i;
            pack.Packs = new List<string>();
            pack.Packs.Add("TestSingle" + i);
            pack.Packs.Add("TestMulti" + i);

            ret.Add(pack);
        }


        return ret;
    }



    /// <summary>
    /// The id is ignored; every pack gets image index 3.
    /// </summary>
    public RewardBundleTypes GetRewardBundleTypeForCardPack(string itemId)
    {
        var ret = new RewardBundleTypes();
        ret.ImageIndex = 3;
        return ret;
    }


    /// <summary>
    /// Built with empty properties for the editor billing platform, whatever the id.
    /// </summary>
    public PurchasableItem GetPurchasableItem(string itemId)
    {
        return new PurchasableItem(itemId, new Dictionary<string, object>(), BillingPlatform.UnityEditor);
    }
    /// <summary>
    /// Always null, so callers must cope with no purchase bonus.
    /// </summary>
    public SportsData.PurchaseBonus GetPurchaseBonus()
    {
        return null;
    }

    public IAPStoreDataDict GetEnergyBonus()
    {
        return new IAPStoreDataDict();
    }

    public String[] GetEnergyStoreIds()
    {
        return new string[] { "pack1", "pack2", "pack3", "pack4", "RewardedVideo1", "RewardedVideo2"};
    }



    /// <summary>
    /// Cases match the ids from GetEnergyStoreIds; any other id returns null. The video items carry
    /// no price and set UseVideo instead, and only the 100-cost packs are marked as jackpot items.
    /// </summary>
    public EnergyStoreItem GetEnergyStoreItem(String itemId)
    {
        switch(itemId)
        {
            case "pack1":
                return new EnergyStoreItem { Title = itemId, Description = itemId, Price = new CurrencyDict { { CurrencyType.CashPremium, 10 } }, EnergyReward = new LadderReward { Energy = new Dictionary<EnergyType, int> { { EnergyType.StamminaSecondary, 3 } } } };
            case "pack2":
                return new EnergyStoreItem { Title = itemId, Description = itemId, Price = new CurrencyDict { { CurrencyType.CashSecondary, 10 } }, EnergyReward = new LadderReward { Energy = new Dictionary<EnergyType, int> { { EnergyType.StamminaPremium, 3 } } } };
            case "pack3":
                return new EnergyStoreItem { Title = itemId, Description = itemId, Price = new CurrencyDict { { CurrencyType.CashPremium, 100 } }, EnergyReward = new LadderReward { Energy = new Dictionary<EnergyType, int> { { EnergyType.StamminaSecondary, 300 } } }, JackpotItem = true };
            case "pack4":
                return new EnergyStoreItem { Title = itemId, Description = itemId, Price = new CurrencyDict { { CurrencyType.CashPremium, 100 } }, EnergyReward = new LadderReward { Energy = new Dictionary<EnergyType, int> { { EnergyType.StamminaPremium, 300 } } },JackpotItem = true };
            case "RewardedVideo1":
                return new EnergyStoreItem { Title = itemId, Description = itemId, UseVideo = true, EnergyReward = new LadderReward { Energy = new Dictionary<EnergyType, int> { { EnergyType.StamminaSecondary, 3 } } } };
            case "RewardedVideo2":
                return new EnergyStoreItem { Title = itemId, Description = itemId, UseVideo = true, EnergyReward = new LadderReward { Energy = new Dictionary<EnergyType, int> { {  EnergyType.StamminaPremium, 3 } } } };
        }
        return null;
    }
}
