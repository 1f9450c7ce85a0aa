// A row of the pack opening summary (CardRankSummaryItem, with its Animation): rank name, count,
// value and the sell button (which calls OnSellButtonClick).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class CardRankSummaryItemPrefab
{
    public static GameObject Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/CardRankSummaryItem");
        root.AddComponent<Animation>();
        CardRankSummaryItem item = root.AddComponent<CardRankSummaryItem>();
        SceneBuild.Set(item, "_RankName", SceneBuild.UI<TextMeshProUGUI>(root, "Rank"));
        SceneBuild.Set(item, "_CountText", SceneBuild.UI<TextMeshProUGUI>(root, "Count"));
        SceneBuild.Set(item, "_ValueText", SceneBuild.UI<TextMeshProUGUI>(root, "Value"));
        Button sell = SceneBuild.UI<Button>(root, "Sell");
        sell.onClick.AddPersistentListener(item.OnSellButtonClick);
        SceneBuild.Set(item, "_SellButton", sell);
        return root;
    }
}
