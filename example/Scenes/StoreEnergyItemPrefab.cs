// An energy tile of the store (EnergyStoreItemView; one prefab each for game and event energy, bought,
// by video or as the slot machine bundle): amount, price with gold and cash icons, title,
// description, the notice in its frame, and the tile's button.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class StoreEnergyItemPrefab
{
    public static GameObject Build(string path)
    {
        GameObject root = SceneBuild.UIPrefab(path);
        root.AddComponent<Button>();
        EnergyStoreItemView view = root.AddComponent<EnergyStoreItemView>();
        SceneBuild.Set(view, "amountGiven", SceneBuild.UI<TextMeshProUGUI>(root, "Amount"));
        SceneBuild.Set(view, "cost", SceneBuild.UI<TextMeshProUGUI>(root, "Cost"));
        SceneBuild.Set(view, "cashIcon", SceneBuild.UI(root, "Cash"));
        SceneBuild.Set(view, "goldIcon", SceneBuild.UI(root, "Gold"));
        SceneBuild.Set(view, "title", SceneBuild.UI<TextMeshProUGUI>(root, "Title"));
        SceneBuild.Set(view, "description", SceneBuild.UI<TextMeshProUGUI>(root, "Description"));
        SceneBuild.Set(view, "NoticeText", SceneBuild.UI<TextMeshProUGUI>(SceneBuild.UI(root, "Notice"), "Text"));
        return root;
    }
}
