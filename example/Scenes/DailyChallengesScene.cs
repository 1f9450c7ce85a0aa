// The daily challenges scene ("DailyChallenges"): Root_DailyChallenges holds
// UIScreen_DailyChallenges (with the Animation that plays its swap clip), the swaps-left info, the
// time left, the cover shown once every challenge is claimed, the vertical scroller of the rows
// and the row prefab.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class DailyChallengesScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.UI(null, "Root_DailyChallenges");
        root.SetActive(false);
        root.AddComponent<Animation>();
        UIScreen_DailyChallenges screen = root.AddComponent<UIScreen_DailyChallenges>();
        GameObject swapInfo = SceneBuild.UI(root, "SwapInfo");
        SceneBuild.Set(screen, "swapInfoParent", swapInfo);
        SceneBuild.Set(screen, "swapInfoAmount", SceneBuild.UI<TextMeshProUGUI>(swapInfo, "Amount"));
        SceneBuild.Set(screen, "swapInfoDesc", SceneBuild.UI<TextMeshProUGUI>(swapInfo, "Description"));
        SceneBuild.Set(screen, "timeLeftLabel", SceneBuild.UI<TextMeshProUGUI>(root, "TimeLeftLabel"));
        SceneBuild.Set(screen, "timeLeftTime", SceneBuild.UI<TextMeshProUGUI>(root, "TimeLeftTime"));
        SceneBuild.Set(screen, "dailyChallengePrefab", DailyChallengeRowPrefab.Build());
        Scroller scroller = SceneBuild.UI<Scroller>(root, "Scroller");
        scroller.horizontal = false;
        scroller.OnHighlightItem = new UnityEngine.Events.UnityEvent();
        scroller.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, 1200f);
        SceneBuild.Set(screen, "scroller", scroller);
        SceneBuild.Set(screen, "allCompleteCover", SceneBuild.UI(root, "AllCompleteCover"));
        root.SetActive(true);
    }
}
