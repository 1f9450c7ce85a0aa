// The upgrade scene ("Upgrade"): Root_Upgrade holds UIScreen_Upgrade with the dock of the card
// being upgraded, the dock a swapped card leaves through, the card scroller (its entries made from
// the card proxy prefab), the confirm button with its label, the picked-cards counter and the cost.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class UpgradeScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.UI(null, "Root_Upgrade");
        root.SetActive(false);
        UIScreen_Upgrade upgrade = root.AddComponent<UIScreen_Upgrade>();
        SceneBuild.Set(upgrade, "CardProxyComp", AnimatedProxy(root, "CardProxy"));
        SceneBuild.Set(upgrade, "proxyCardOut", AnimatedProxy(root, "ProxyCardOut"));

        CardScroller scroller = SceneBuild.UI<CardScroller>(root, "CardScroller");
        scroller.vertical = false;
        scroller.OnHighlightItem = new UnityEvent();
        scroller.GetComponent<RectTransform>().sizeDelta = new Vector2(1200f, 400f);
        SceneBuild.Set(scroller, "itemSpacing", 20f);
        SceneBuild.Set(scroller, "cardProxyPrefab", CardProxyPrefab.Build());
        SceneBuild.Set(upgrade, "cardScroller", scroller);

        Button confirm = SceneBuild.UI<Button>(root, "Confirm");
        confirm.onClick.AddPersistentListener(upgrade.BTN_PerformAction_OnClick);
        SceneBuild.Set(upgrade, "confirmButton", confirm);
        SceneBuild.Set(upgrade, "buttonLabel", SceneBuild.UI<TextMeshProUGUI>(confirm.gameObject, "Label"));
        GameObject selected = SceneBuild.UI(root, "CardsSelected");
        SceneBuild.Set(upgrade, "cardsSelectedPanel", selected);
        SceneBuild.Set(upgrade, "cardsSelectedLabel", SceneBuild.UI<TextMeshProUGUI>(selected, "Label"));
        GameObject cost = SceneBuild.UI(confirm.gameObject, "Cost");
        SceneBuild.Set(upgrade, "costParent", cost);
        SceneBuild.Set(upgrade, "costLabel", SceneBuild.UI<TextMeshProUGUI>(cost, "Label"));
        root.SetActive(true);
    }

    /// <summary>
    /// A card dock with the Animation that plays its card's way in and out.
    /// </summary>
    private static CardProxy AnimatedProxy(GameObject parent, string name)
    {
        GameObject go = SceneBuild.UI(parent, name);
        go.AddComponent<Animation>();
        return go.AddComponent<CardProxy>();
    }
}
