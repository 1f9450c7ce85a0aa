// The daily challenge row prefab (DailyChallengeUIItem, a scroller entry): description, progress,
// the special badge, the claimed cover and the Claim and Swap buttons.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class DailyChallengeRowPrefab
{
    public static GameObject Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/DailyChallengeItem");
        root.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, 250f);
        root.AddComponent<ScrollItemBehavior>();
        DailyChallengeUIItem item = root.AddComponent<DailyChallengeUIItem>();
        SceneBuild.Set(item, "description", SceneBuild.UI<TextMeshProUGUI>(root, "Description"));
        SceneBuild.Set(item, "progress", SceneBuild.UI<TextMeshProUGUI>(root, "Progress"));
        SceneBuild.Set(item, "specialBadge", SceneBuild.UI(root, "SpecialBadge"));
        SceneBuild.Set(item, "claimedCover", SceneBuild.UI(root, "ClaimedCover"));
        SceneBuild.Set(item, "claimButton", SceneBuild.UI<Button>(root, "Claim"));
        SceneBuild.Set(item, "swapButton", SceneBuild.UI<Button>(root, "Swap"));
        return root;
    }
}
