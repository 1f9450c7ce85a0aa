// The player card prefab (PlayerCardView): name, rank and skill labels, the stat comparison badge,
// the effects, the mask and the selection glow, each gradient list with one placeholder image.
using dalnevex.soccer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class PlayerCardPrefab
{
    public static PlayerCardView Build()
    {
        GameObject root = SceneBuild.UIPrefab("Cards/PlayerCard");
        root.AddComponent<CanvasGroup>();
        PlayerCardView card = root.AddComponent<PlayerCardView>();
        SceneBuild.Set(card, "_firstName", SceneBuild.UI<TextMeshProUGUI>(root, "FirstName"));
        SceneBuild.Set(card, "_lastName", SceneBuild.UI<TextMeshProUGUI>(root, "LastName"));
        SceneBuild.Set(card, "_rankText", SceneBuild.UI<TextMeshProUGUI>(root, "Rank"));
        SceneBuild.Set(card, "_skillText", SceneBuild.UI<TextMeshProUGUI>(root, "Skill"));
        GameObject comparison = SceneBuild.UI(root, "StatComparison");
        SceneBuild.Set(card, "_statComparison", comparison);
        SceneBuild.Set(card, "_statComparisonText", SceneBuild.UI<TextMeshProUGUI>(comparison, "Value"));
        SceneBuild.Set(card, "_ambientEffect", SceneBuild.UI(root, "AmbientEffect"));
        SceneBuild.Set(card, "_explosiveEffect", SceneBuild.UI(root, "ExplosiveEffect"));
        SceneBuild.Set(card, "_upgradeStat", SceneBuild.UI(root, "UpgradeStat"));
        SceneBuild.Set(card, "_mask", SceneBuild.UI<CanvasGroup>(root, "Mask"));
        SceneBuild.Set(card, "CardGlowImage", SceneBuild.UI<Image>(root, "Glow"));
        SceneBuild.Set(card, "StatGradients", new[] { Gradient(root, "StatGradient") });
        SceneBuild.Set(card, "BGImageGradients", new[] { Gradient(root, "Background") });
        SceneBuild.Set(card, "FGImageGradients", new[] { Gradient(root, "Foreground") });
        SceneBuild.Set(card, "FGTopImageGradients", new[] { Gradient(root, "ForegroundTop") });
        return card;
    }

    /// <summary>
    /// A blank image with a gradient on it.
    /// </summary>
    public static GradientImageVertexEffect Gradient(GameObject parent, string name)
    {
        GameObject image = SceneBuild.UI(parent, name);
        image.AddComponent<Image>();
        return image.AddComponent<GradientImageVertexEffect>();
    }
}
