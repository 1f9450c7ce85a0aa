// The mystery card reward prefab (MysteryCardRewardView): the rank label and the card's gradient
// images, tinted for the rank the reward promises.
using TMPro;
using UnityEngine;

public static class MysteryCardRewardPrefab
{
    public static MysteryCardRewardView Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/MysteryCardReward");
        MysteryCardRewardView view = root.AddComponent<MysteryCardRewardView>();
        SceneBuild.Set(view, "_rankText", SceneBuild.UI<TextMeshProUGUI>(root, "Rank"));
        SceneBuild.Set(view, "_fgGradient", new[] { PlayerCardPrefab.Gradient(root, "Foreground") });
        SceneBuild.Set(view, "_fgTopGradient", new[] { PlayerCardPrefab.Gradient(root, "ForegroundTop") });
        SceneBuild.Set(view, "_bgGradient", new[] { PlayerCardPrefab.Gradient(root, "Background") });
        return view;
    }
}
