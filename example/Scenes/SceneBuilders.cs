// The registry of the game's scenes (and the prefabs they hold): Application.LoadLevel* builds a
// scene by calling its builder. One line a scene.
using UnityEngine;

public static class SceneBuilders
{
    public static void RegisterAll()
    {
        Host.RegisterScene("Boot", BootScene.Build);
        Host.RegisterScene("PlayMode", PlayModeScene.Build);
        Host.RegisterScene("TopMenu", TopMenuScene.Build);
        Host.RegisterScene("Upgrade", UpgradeScene.Build);
        Host.RegisterScene("PlayerResults", PlayerResultsScene.Build);
        Host.RegisterScene("PreMatchFlow", PreMatchFlowScene.Build);
        Host.RegisterScene("MatchFlowCardSelect", MatchFlowCardSelectScene.Build);
        Host.RegisterScene("DailyChallenges", DailyChallengesScene.Build);
        Host.RegisterScene("TournamentRewardsList", TournamentRewardsListScene.Build);
        Host.RegisterScene("Store", StoreScene.Build);
        Host.RegisterScene("GeneralRewards", GeneralRewardsScene.Build);
        Host.RegisterScene("SlotMachine", SlotMachineScene.Build);
        Host.RegisterScene("MultiPurchase", MultiPurchaseScene.Build);
        Host.RegisterScene("Splash", SplashScene.Build);
        Host.RegisterScene("Interactivity", InteractivityScene.Build);
        Host.RegisterScene("Stadium_Day", StadiumDayScene.Build);
    }
}
