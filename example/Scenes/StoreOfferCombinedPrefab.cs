// The combined store offer prefab (StoreOfferCombinedView): two joined offers side by side, each
// with its buy button (price, label, gold and cash icons), the first offer's title, description,
// countdown, reward pool, sale seal, background (one blank material) and effects. The buy buttons
// call OnClickPurchase1 and OnClickPurchase2, the close button OnClickClose.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class StoreOfferCombinedPrefab
{
    public static StoreOfferCombinedView Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/StoreOfferCombined");
        root.AddComponent<LayoutElement>();
        StoreOfferCombinedView view = root.AddComponent<StoreOfferCombinedView>();
        SceneBuild.Set(view, "Offer1", OfferButton(root, "Offer1", view.OnClickPurchase1));
        SceneBuild.Set(view, "Offer2", OfferButton(root, "Offer2", view.OnClickPurchase2));
        SceneBuild.Set(view, "Title", SceneBuild.UI<TextMeshProUGUI>(root, "Title"));
        SceneBuild.Set(view, "Desc", SceneBuild.UI<TextMeshProUGUI>(root, "Desc"));
        GameObject expiration = SceneBuild.UI(root, "Expiration");
        SceneBuild.Set(view, "ExpirationTimeLabel", expiration);
        SceneBuild.Set(view, "ExiprationTime", SceneBuild.UI<TextMeshProUGUI>(expiration, "Time"));
        SceneBuild.Set(view, "poolWidget", StoreOfferPrefab.PoolWidget(root));
        Button close = SceneBuild.UI<Button>(root, "Close");
        close.onClick.AddPersistentListener(view.OnClickClose);
        SceneBuild.Set(view, "CloseButton", close);
        GameObject seal = SceneBuild.UI(root, "SaleSeal");
        SceneBuild.Set(view, "SaleSeal", seal);
        SceneBuild.Set(view, "SaleSealText", SceneBuild.UI<TextMeshProUGUI>(seal, "Text"));
        SceneBuild.Set(view, "DynamicBackground", SceneBuild.UI<Image>(root, "Background"));
        SceneBuild.Set(view, "BackgroundMaterials", new[] { new Material((Shader)null) { name = "Default" } });
        SceneBuild.Set(view, "SparkleFX", SceneBuild.UI(root, "Sparkle"));
        SceneBuild.Set(view, "Rays", SceneBuild.UI(root, "Rays"));
        return view;
    }

    private static StoreOfferCombinedView.OffersButton OfferButton(GameObject parent, string name, UnityAction onClick)
    {
        Button button = SceneBuild.UI<Button>(parent, name);
        button.onClick.AddPersistentListener(onClick);
        return new StoreOfferCombinedView.OffersButton
        {
            PurchaseButton = button,
            Price = SceneBuild.UI<TextMeshProUGUI>(button.gameObject, "Price"),
            ButtonText = SceneBuild.UI<TextMeshProUGUI>(button.gameObject, "Label"),
            CashObject = SceneBuild.UI(button.gameObject, "Cash"),
            GoldObject = SceneBuild.UI(button.gameObject, "Gold"),
        };
    }
}
