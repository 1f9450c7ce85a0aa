// The upgrade results scene ("PlayerResults"): Root_PlayerResults holds UIScreen_PlayerResults with
// the dock of the upgraded card, the skill and experience gain labels and the continue button.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class PlayerResultsScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.UI(null, "Root_PlayerResults");
        root.SetActive(false);
        UIScreen_PlayerResults results = root.AddComponent<UIScreen_PlayerResults>();
        SceneBuild.Set(results, "cardProxy", SceneBuild.UI<CardProxy>(root, "CardProxy"));
        SceneBuild.Set(results, "skillGainLabel", SceneBuild.UI<TextMeshProUGUI>(root, "SkillGain"));
        SceneBuild.Set(results, "xpGainLabel", SceneBuild.UI<TextMeshProUGUI>(root, "XpGain"));
        SceneBuild.UI<Button>(root, "Continue").onClick.AddPersistentListener(results.OnContinue);
        root.SetActive(true);
    }
}
