// The store scene ("Store"): Root_Store holds UIScreen_Store (with its Animation) and one tab per
// StoreIAPTabType (button with its toggle, scroller with a canvas group and the group items go
// in), the scroll bar, the parent of a lone card pack, and the prefabs of the store's tiles and
// offers.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class StoreScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.UI(null, "Root_Store");
        root.SetActive(false);
        root.AddComponent<Animation>();
        UIScreen_Store store = root.AddComponent<UIScreen_Store>();

        List<UIScreen_Store.StoreTab> tabs = new List<UIScreen_Store.StoreTab>();
        foreach (StoreIAPTabType type in Enum.GetValues(typeof(StoreIAPTabType)))
        {
            Button button = SceneBuild.UI<Button>(root, "Tab_" + type);
            button.onClick.AddIntPersistentListener(store.SetActiveTab, (int)type);
            GameObject scroller = SceneBuild.UI(root, "Scroller_" + type);
            scroller.AddComponent<CanvasGroup>();
            tabs.Add(new UIScreen_Store.StoreTab
            {
                _tabType = type,
                _button = button.gameObject,
                _buttonToggleBG = SceneBuild.UI(button.gameObject, "ToggleBG"),
                _scroller = scroller,
                _scrollerGroup = SceneBuild.UI(scroller, "Content"),
            });
        }
        SceneBuild.Set(store, "_storeTabs", tabs);
        SceneBuild.Set(store, "scrollBar", SceneBuild.UI(root, "ScrollBar"));
        SceneBuild.Set(store, "SingleCardParent", SceneBuild.UI(root, "SingleCard").transform);

        SceneBuild.Set(store, "IAPPremiumCurrencyPrefab", StoreCurrencyItemPrefab.Build("UI/StorePremiumItem"));
        SceneBuild.Set(store, "IAPSecondaryCurrencyPrefab", StoreCurrencyItemPrefab.Build("UI/StoreSecondaryItem"));
        SceneBuild.Set(store, "CardPackPrefab", StoreCardPackPrefab.Build());
        SceneBuild.Set(store, "RewardedVideoPrefab", StoreTilePrefab.Build("UI/StoreRewardedVideo"));
        SceneBuild.Set(store, "OfferWallPrefab", StoreTilePrefab.Build("UI/StoreOfferWall"));
        foreach (string energy in new[] { "GameEnergy", "EventEnergy", "GameEnergyVideo", "EventEnergyVideo", "GameEnergyBigBundle", "EventEnergyBigBundle" })
        {
            SceneBuild.Set(store, energy, StoreEnergyItemPrefab.Build("UI/Store" + energy));
        }
        SceneBuild.Set(store, "StoreOfferPrefab", StoreOfferPrefab.Build("UI/StoreOffer"));
        SceneBuild.Set(store, "StoreOffersCombinedPrefab", StoreOfferCombinedPrefab.Build());
        root.SetActive(true);
    }
}
