// The card select moment prefab ("UI/CardSelectMoment"): one moment of the match's card selection,
// the opponent's card (with its backing) against the player's card, the lock/swap button, the
// moment's callouts and the delta panel (its animator, skewed background, delta and probability
// texts).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class CardSelectMomentPrefab
{
    public static CardSelectMoment Build()
    {
        GameObject root = SceneBuild.Prefab("UI/CardSelectMoment");
        CardSelectMoment moment = root.AddComponent<CardSelectMoment>();
        moment.OpponentCard = SceneBuild.Child<CardProxy>(root, "OpponentCard");
        moment.OpponentCardBackingGO = SceneBuild.Child(root, "OpponentCardBacking");
        moment.PlayerCard = SceneBuild.Child<CardProxy>(root, "PlayerCard");
        moment.LockSwapButton = SceneBuild.Child<Button>(root, "LockSwapButton");
        moment.MomentTypeLong = SceneBuild.Child<TextMeshProUGUI>(root, "MomentTypeLong");
        moment.MomentTypeShort = SceneBuild.Child<TextMeshProUGUI>(root, "MomentTypeShort");
        moment.MomentDelta = SceneBuild.Child(root, "MomentDelta");
        moment.MomentDelta.AddComponent<Animator>();
        moment.DeltaBGImage = SceneBuild.Child<SkewedImage>(moment.MomentDelta, "DeltaBG");
        moment.DeltaValueText = SceneBuild.Child<TextMeshProUGUI>(moment.DeltaBGImage.gameObject, "DeltaValue");
        moment.ProbabilityValueText = SceneBuild.Child<TextMeshProUGUI>(moment.MomentDelta, "ProbabilityValue");
        return moment;
    }
}
