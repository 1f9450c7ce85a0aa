// The boot scene ("Boot"): its root Root_Boot holds the game's boot (ManagerBehaviour), the Sky
// client, the navigation hub, the dialog manager with its message dialog, and MainBootstrap, which
// registers the install, loads the tuning and the team's state.
using dalnevex.soccer;
using Sky;
using UnityEngine;

public static class BootScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.Child(null, "Root_Boot");
        root.AddComponent<ManagerBehaviour>();
        root.AddComponent<SkyClient>();
        root.AddComponent<ScreenManager>();
        ModalDialogManager dialogs = root.AddComponent<ModalDialogManager>();
        SceneBuild.Set(dialogs, "messageDialogPrefab", ModalDialogPrefab.Build());
        SceneBuild.Set(dialogs, "dialogRoot", SceneBuild.Child(root, "Dialogs").transform);
        root.AddComponent<MainBootstrap>();
    }
}
