// The card pack tile of the store (JoinedCardPack): title, description, notice and three pack
// buttons, each with its price label.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class StoreCardPackPrefab
{
    public static GameObject Build()
    {
        GameObject root = SceneBuild.UIPrefab("UI/StoreCardPack");
        JoinedCardPack pack = root.AddComponent<JoinedCardPack>();
        SceneBuild.Set(pack, "title", SceneBuild.UI<TextMeshProUGUI>(root, "Title"));
        SceneBuild.Set(pack, "description", SceneBuild.UI<TextMeshProUGUI>(root, "Description"));
        SceneBuild.Set(pack, "notice", SceneBuild.UI<TextMeshProUGUI>(root, "Notice"));
        List<Button> buttons = new List<Button>();
        for (int i = 0; i < 3; i++)
        {
            Button button = SceneBuild.UI<Button>(root, "Pack" + i);
            SceneBuild.UI<TextMeshProUGUI>(button.gameObject, "Price");
            buttons.Add(button);
        }
        SceneBuild.Set(pack, "packButtons", buttons);
        return root;
    }
}
