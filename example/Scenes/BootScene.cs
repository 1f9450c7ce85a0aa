// The boot scene ("Boot"): its root Root_Boot holds the boot camera and the frame rate setting
// (TargetFrameRate, which scales the screen, hiding the camera for a frame), the game's boot
// (ManagerBehaviour), the Sky client, the navigation hub, the dialog manager with its message, offer
// and Facebook dialogs and waiting spinner, MainBootstrap, which registers the install, loads the
// tuning and the team's state, the purchase manager, and the audio toolkit's AudioController with
// the category Options turns up and down ("Music", the main theme "Boot").
using dalnevex.soccer;
using Sky;
using UnityEngine;

public static class BootScene
{
    public static void Build()
    {
        GameObject root = SceneBuild.Child(null, "Root_Boot");
        Camera camera = SceneBuild.Child<Camera>(root, "Camera");
        GameObject frameRate = SceneBuild.Child(root, "TargetFrameRate");
        frameRate.SetActive(false);
        SceneBuild.Set(frameRate.AddComponent<TargetFrameRate>(), "camera", camera);
        frameRate.SetActive(true);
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
        AudioController audio = SceneBuild.Child<AudioController>(root, "AudioController");
        audio.AudioCategories = new[] { new AudioCategory { Name = "Music", AudioItems = new[] { new AudioItem { Name = "Boot" } } } };
    }
}
