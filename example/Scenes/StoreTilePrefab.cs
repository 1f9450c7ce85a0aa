// A plain store tile with its button (the rewarded video and the offer wall tiles; the store adds
// the item script when it places one).
using UnityEngine;
using UnityEngine.UI;

public static class StoreTilePrefab
{
    public static GameObject Build(string path)
    {
        GameObject root = SceneBuild.UIPrefab(path);
        root.AddComponent<Button>();
        return root;
    }
}
