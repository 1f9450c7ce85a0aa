// The boost card prefab (BoostCardView): name and rank labels, the gradient images and the bottom
// image tinted for the boost's rank.
using TMPro;
using UnityEngine;

public static class BoostCardPrefab
{
    public static BoostCardView Build()
    {
        GameObject root = SceneBuild.UIPrefab("Cards/BoostCard");
        root.AddComponent<CanvasGroup>();
        BoostCardView card = root.AddComponent<BoostCardView>();
        SceneBuild.Set(card, "_firstName", SceneBuild.UI<TextMeshProUGUI>(root, "FirstName"));
        SceneBuild.Set(card, "_lastName", SceneBuild.UI<TextMeshProUGUI>(root, "LastName"));
        SceneBuild.Set(card, "_rankText", SceneBuild.UI<TextMeshProUGUI>(root, "Rank"));
        SceneBuild.Set(card, "BGImageGradients", new[] { PlayerCardPrefab.Gradient(root, "Background") });
        SceneBuild.Set(card, "FGImageGradients", new[] { PlayerCardPrefab.Gradient(root, "Foreground") });
        SceneBuild.Set(card, "FGTopImageGradients", new[] { PlayerCardPrefab.Gradient(root, "ForegroundTop") });
        SceneBuild.Set(card, "_bottomImage", SceneBuild.UI<CustomImage>(root, "Bottom"));
        return card;
    }
}
