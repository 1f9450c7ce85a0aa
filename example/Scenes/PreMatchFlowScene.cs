// The pre-match scene ("PreMatchFlow"): Root_PreMatchFlow holds the pre-match screen
// (UIScreen_PreMatchFlow) with the user's team widget and the Play button.
using SportsData;
using UnityEngine;
using UnityEngine.UI;

public static class PreMatchFlowScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.UI(null, "Root_PreMatchFlow");
        root.SetActive(false);
        UIScreen_PreMatchFlow screen = root.AddComponent<UIScreen_PreMatchFlow>();
        SceneBuild.Set(screen, "userTeamWidget", PlayModeScene.TeamInfoWidget(root, "UserTeam", TeamType.User));
        SceneBuild.UI<Button>(root, "PlayButton").onClick.AddPersistentListener(screen.OnPlay);
        root.SetActive(true);
    }
}
