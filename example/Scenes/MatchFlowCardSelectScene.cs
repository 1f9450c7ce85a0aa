// The card select scene ("MatchFlowCardSelect"): Root_MatchFlowCardSelect holds the card select
// screen (UIScreen_MatchFlowCardSelect) with the match's moments, one card select moment each, and
// the Confirm button.
using SportsData;
using UnityEngine;
using UnityEngine.UI;

public static class MatchFlowCardSelectScene
{
    public static void Build()
    {
        CardSelectMoment prefab = CardSelectMomentPrefab.Build();
        GameObject root = SceneBuild.UI(null, "Root_MatchFlowCardSelect");
        root.SetActive(false);
        UIScreen_MatchFlowCardSelect screen = root.AddComponent<UIScreen_MatchFlowCardSelect>();
        // The moments of a match, the overtime one last; each has its mini-game in the
        // interactivity scene.
        screen.Moments = new[]
        {
            MatchFlowData.Moment.Pass, MatchFlowData.Moment.Catch, MatchFlowData.Moment.PassKnockDown,
            MatchFlowData.Moment.FieldGoal, MatchFlowData.Moment.PassDefense, MatchFlowData.Moment.JumpBall,
            MatchFlowData.Moment.Catch, MatchFlowData.Moment.FieldGoal,
        };
        GameObject moments = SceneBuild.UI(root, "Moments");
        CardSelectMoment[] cards = new CardSelectMoment[screen.Moments.Length];
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i] = Object.Instantiate(prefab, moments.transform);
            cards[i].name = "Moment" + i;
        }
        SceneBuild.Set(screen, "cardSelectMoments", cards);
        SceneBuild.UI<Button>(root, "ConfirmButton").onClick.AddPersistentListener(screen.OnConfirm);
        root.SetActive(true);
    }
}
