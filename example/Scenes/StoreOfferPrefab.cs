// The store offer prefab (StoreOfferViewModel): title, description, price with its gold and cash
// icons, the buy button, the countdown, the reward pool's card slots and the close button (shown
// when the offer is a dialog). The buttons call OnClickPurchase and OnClickClose.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class StoreOfferPrefab
{
    public static StoreOfferViewModel Build(string path)
    {
        GameObject root = SceneBuild.UIPrefab(path);
        StoreOfferViewModel offer = root.AddComponent<StoreOfferViewModel>();
        SceneBuild.Set(offer, "Title", SceneBuild.UI<TextMeshProUGUI>(root, "Title"));
        SceneBuild.Set(offer, "Desc", SceneBuild.UI<TextMeshProUGUI>(root, "Desc"));
        Button buy = SceneBuild.UI<Button>(root, "Purchase");
        buy.onClick.AddPersistentListener(offer.OnClickPurchase);
        SceneBuild.Set(offer, "PurchaseButton", buy);
        SceneBuild.Set(offer, "Price", SceneBuild.UI<TextMeshProUGUI>(buy.gameObject, "Price"));
        SceneBuild.Set(offer, "ButtonText", SceneBuild.UI<TextMeshProUGUI>(buy.gameObject, "Label"));
        SceneBuild.Set(offer, "CashObject", SceneBuild.UI(buy.gameObject, "Cash"));
        SceneBuild.Set(offer, "GoldObject", SceneBuild.UI(buy.gameObject, "Gold"));
        GameObject expiration = SceneBuild.UI(root, "Expiration");
        SceneBuild.Set(offer, "ExpirationTimeLabel", expiration);
        SceneBuild.Set(offer, "ExpirationTime", SceneBuild.UI<TextMeshProUGUI>(expiration, "Time"));
        SceneBuild.Set(offer, "poolWidget", PoolWidget(root));
        Button close = SceneBuild.UI<Button>(root, "Close");
        close.onClick.AddPersistentListener(offer.OnClickClose);
        SceneBuild.Set(offer, "CloseButton", close);
        return offer;
    }

    /// <summary>
    /// The reward pool display: three card slots.
    /// </summary>
    public static PoolDisplayWidget PoolWidget(GameObject parent)
    {
        PoolDisplayWidget pool = SceneBuild.UI<PoolDisplayWidget>(parent, "Pool");
        CardProxy[] slots = new CardProxy[3];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = SceneBuild.UI<CardProxy>(pool.gameObject, "Slot" + i);
        }
        SceneBuild.Set(pool, "cardSlots", slots);
        return pool;
    }
}
