// The rewards scene ("GeneralRewards"): Root_GeneralRewards holds UIScreen_GeneralRewards with the
// reward's title, the continue button and the reward view: four spots, each with a card pack view
// (one image a bundle type), a gold and a cash amount, and a card proxy.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class GeneralRewardsScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.UI(null, "Root_GeneralRewards");
        root.SetActive(false);
        UIScreen_GeneralRewards screen = root.AddComponent<UIScreen_GeneralRewards>();
        SceneBuild.Set(screen, "titleLabel", SceneBuild.UI<TextMeshProUGUI>(root, "Title"));
        SceneBuild.UI<Button>(root, "Continue").onClick.AddPersistentListener(screen.OnContinue);

        StoreOfferSpotViewModel view = SceneBuild.UI<StoreOfferSpotViewModel>(root, "Rewards");
        StoreRewardSpot[] spots = new StoreRewardSpot[4];
        for (int i = 0; i < spots.Length; i++)
        {
            StoreRewardSpot spot = SceneBuild.UI<StoreRewardSpot>(view.gameObject, "Spot" + i);
            spot.CardPackView = CardPackView(spot.gameObject);
            spot.PremiumCurrencyReward = Amount(spot.gameObject, "Gold");
            spot.StandardCurrencyReward = Amount(spot.gameObject, "Cash");
            spot.Card = SceneBuild.UI<CardProxy>(spot.gameObject, "Card");
            spot.gameObject.SetActive(false);
            spots[i] = spot;
        }
        SceneBuild.Set(view, "Spots", spots);
        SceneBuild.Set(screen, "rewardView", view);
        root.SetActive(true);
    }

    /// <summary>
    /// A card pack view with one image for each reward bundle type of the tuning (Regular, Premium).
    /// </summary>
    public static CardPackRewardView CardPackView(GameObject parent)
    {
        CardPackRewardView view = SceneBuild.UI<CardPackRewardView>(parent, "CardPack");
        SceneBuild.Set(view, "packImages", new[] { SceneBuild.UI(view.gameObject, "Regular"), SceneBuild.UI(view.gameObject, "Premium") });
        view.gameObject.SetActive(false);
        return view;
    }

    private static GameObject Amount(GameObject parent, string name)
    {
        CurrencyRewardView view = SceneBuild.UI<CurrencyRewardView>(parent, name);
        SceneBuild.Set(view, "_amountText", SceneBuild.UI<TextMeshProUGUI>(view.gameObject, "Amount"));
        view.gameObject.SetActive(false);
        return view.gameObject;
    }
}
