// The duplicate count reward prefab (DuplicateCountRewardView): the label with how many of a card
// the reward gives.
using TMPro;
using UnityEngine;

public static class DuplicateCountRewardPrefab
{
    public static DuplicateCountRewardView Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/DuplicateCountReward");
        DuplicateCountRewardView view = root.AddComponent<DuplicateCountRewardView>();
        SceneBuild.Set(view, "_countText", SceneBuild.UI<TextMeshProUGUI>(root, "Count"));
        return view;
    }
}
