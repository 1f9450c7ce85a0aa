// The slot machine scene ("SlotMachine"): Root_SlotMachine holds UIScreen_SlotMachine with its
// camera, win amount, three reels (an Animation and four slots each), the reel item prefab, the
// reels' start and stop delays, the payout animator, the arm and the pull button. Beside it the
// scene holds the background manager (UIBackgroundCameraManagerBehaviour) with its 2D backdrop.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class SlotMachineScene
{
    public static void Build()
    {
        UIBackgroundCameraManagerBehaviour background = SceneBuild.Child<UIBackgroundCameraManagerBehaviour>(null, "UIBackground");
        background.Background2D = SceneBuild.UI(background.gameObject, "Background2D");

        GameObject root = SceneBuild.UI(null, "Root_SlotMachine");
        root.SetActive(false);
        UIScreen_SlotMachine screen = root.AddComponent<UIScreen_SlotMachine>();
        SceneBuild.Set(screen, "slotsCamera", SceneBuild.Child<Camera>(root, "SlotsCamera"));
        SceneBuild.Set(screen, "winAmount", SceneBuild.UI<TextMeshProUGUI>(root, "WinAmount"));
        List<Animation> reels = new List<Animation>();
        for (int reel = 1; reel <= 3; reel++)
        {
            Animation animation = SceneBuild.UI<Animation>(root, "Reel" + reel);
            List<SlotAnimationEvent> slots = new List<SlotAnimationEvent>();
            for (int i = 0; i < 4; i++)
            {
                slots.Add(SceneBuild.UI<SlotAnimationEvent>(animation.gameObject, "Slot" + i));
            }
            SceneBuild.Set(screen, "slot" + reel + "Parents", slots);
            reels.Add(animation);
        }
        SceneBuild.Set(screen, "slotAnimators", reels);
        SceneBuild.Set(screen, "slotItemPrefab", EnergySlotItemPrefab.Build());
        SceneBuild.Set(screen, "startDelays", new List<float> { 0.1f, 0.2f, 0.3f });
        SceneBuild.Set(screen, "endDelays", new List<float> { 0.3f, 0.3f, 0.3f });
        SceneBuild.Set(screen, "amountAnimLength", 1);
        SceneBuild.Set(screen, "animator", SceneBuild.UI<Animator>(root, "Payout"));
        SceneBuild.Set(screen, "itemOrigins", SceneBuild.UI(root, "ItemOrigins").transform);
        SceneBuild.Set(screen, "armAnimation", SceneBuild.UI<Animation>(root, "Arm"));
        SceneBuild.UI<Button>(root, "Pull").onClick.AddPersistentListener(screen.PlaySlots);
        root.SetActive(true);
    }
}
