// The tournament rewards scene ("TournamentRewardsList"): Root_TournamentRewardsList holds
// UIScreen_TournamentRewardsList with the milestone points counter and the rewards scroller's view
// model: the vertical reward scroller, one row prefab for each reward layout (one card, two cards,
// three cards) and how many rows of each layout are kept.
using TMPro;
using UnityEngine;

public static class TournamentRewardsListScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.UI(null, "Root_TournamentRewardsList");
        root.SetActive(false);
        UIScreen_TournamentRewardsList screen = root.AddComponent<UIScreen_TournamentRewardsList>();
        GameObject points = SceneBuild.UI(root, "MilestonePoints");
        SceneBuild.Set(screen, "_milestonePointsContainer", points);
        SceneBuild.Set(screen, "_milestonePointsText", SceneBuild.UI<TextMeshProUGUI>(points, "Text"));

        GeneralRewardScroller<GeneralRewardBase> scroller = SceneBuild.UI<GeneralRewardScroller<GeneralRewardBase>>(root, "Scroller");
        scroller.horizontal = false;
        scroller.OnHighlightItem = new UnityEngine.Events.UnityEvent();
        scroller.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, 1200f);
        GeneralRewardsScrollerViewModel model = SceneBuild.UI<GeneralRewardsScrollerViewModel>(root, "RewardsScrollerVM");
        SceneBuild.Set(model, "Scroller", scroller);
        SceneBuild.Set(model, "ItemPrefabs", new[] { RewardRowPrefab.Build("UI/RewardRowOneCard", 300f), RewardRowPrefab.Build("UI/RewardRowTwoCards", 400f), RewardRowPrefab.Build("UI/RewardRowThreeCards", 500f) });
        SceneBuild.Set(model, "maxCachedItems", new[] { 4, 4, 4 });
        SceneBuild.Set(screen, "_RewardsScrollerVM", model);
        root.SetActive(true);
    }
}
