// The splash scene ("Splash"): Root_Splash holds UIScreen_Splash, shown while the game starts over.
using UnityEngine;

public static class SplashScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.UI(null, "Root_Splash");
        root.SetActive(false);
        root.AddComponent<UIScreen_Splash>();
        root.SetActive(true);
    }
}
