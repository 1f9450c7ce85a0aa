// The boot scene ("Boot"): its root Root_Boot holds the game's boot (ManagerBehaviour), the Sky
// client, the navigation hub, the dialog manager with its message, offer and Facebook dialogs and
// waiting spinner, MainBootstrap, which registers the install, loads the tuning and the team's
// state, and the purchase manager.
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
        root.AddComponent<PurchaseManager>();
        SceneBuild.Set(dialogs, "waitingSpinner", SceneBuild.Child(root, "WaitingSpinner"));
        SceneBuild.Set(dialogs, "offerPackPrefab", StoreOfferPrefab.Build("UI/StoreOfferDialog"));
        SceneBuild.Set(dialogs, "facebookLoginPrefab", FacebookLoginDialogPrefab.Build());
        SceneBuild.Set(dialogs, "facebookLikePrefab", FacebookLikeDialogPrefab.Build());
    }
}
