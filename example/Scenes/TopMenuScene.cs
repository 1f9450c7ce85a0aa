// The top menu overlay ("TopMenu"): Root_TopMenu holds UIOverlay_TopMenu with its back button,
// title, the currency and energy counters and the store offer button with its countdown.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class TopMenuScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.UI(null, "Root_TopMenu");
        root.SetActive(false);
        UIOverlay_TopMenu menu = root.AddComponent<UIOverlay_TopMenu>();
        Button back = SceneBuild.UI<Button>(root, "Back");
        back.onClick.AddPersistentListener(menu.OnBackButtonClicked);
        SceneBuild.Set(menu, "backButton", back);
        SceneBuild.Set(menu, "titleLabel", SceneBuild.UI<TextMeshProUGUI>(root, "Title"));
        GameObject currency = SceneBuild.UI(root, "Currency");
        SceneBuild.Set(menu, "currencyGroup", currency);
        SceneBuild.Set(menu, "premiumLabel", SceneBuild.UI<TextMeshProUGUI>(currency, "Premium"));
        SceneBuild.Set(menu, "standardLabel", SceneBuild.UI<TextMeshProUGUI>(currency, "Standard"));
        GameObject energy = SceneBuild.UI(root, "Energy");
        SceneBuild.Set(menu, "energyGroup", energy);
        SceneBuild.Set(menu, "energyLabel", SceneBuild.UI<TextMeshProUGUI>(energy, "Value"));
        StoreOfferTopMenuViewModel offer = SceneBuild.UI<StoreOfferTopMenuViewModel>(root, "Offer");
        SceneBuild.Set(offer, "RemainingTime", SceneBuild.UI<TextMeshProUGUI>(offer.gameObject, "RemainingTime"));
        offer.gameObject.AddComponent<Button>().onClick.AddPersistentListener(offer.OnClick);
        SceneBuild.Set(menu, "offerButton", offer);
        root.SetActive(true);
    }
}
