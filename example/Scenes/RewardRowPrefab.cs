// A reward row prefab of the reward scrollers: a scroller entry that shows one reward (its view
// model), in the height of its layout.
using UnityEngine;

public static class RewardRowPrefab
{
    public static GameObject Build(string path, float height)
    {
        GameObject root = SceneBuild.UIPrefab(path);
        root.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, height);
        root.AddComponent<GeneralRewardsScrollItemBehavior>();
        root.AddComponent<ScrollerItemViewModel<GeneralRewardBase>>();
        return root;
    }
}
