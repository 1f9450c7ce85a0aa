using System.Linq;
using dalnevex.soccer;
using SportsData;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Game
{
    /// <summary>
    /// The store as the tests reach it: the game booted (past the first-play tutorial unless asked),
    /// screens opened by the game's ScreenManager, buttons pressed by name, frames stepped until the
    /// screens settle.
    /// </summary>
    internal static class StoreKit
    {
        public static GameBoot Boot(bool tutorialDone = true)
        {
            // Rewards another test left waiting (the manager is static) are not this game's.
            GeneralRewardManager.Instance.Rewards.Clear();
            GameBoot boot = new GameBoot();
            Settle();
            if (tutorialDone)
            {
                TutorialManagerBehaviour.CompleteTutorial(TutorialManagerBehaviour.FIRST_PLAY_TUTORIAL);
            }
            return boot;
        }

        public static UIScreen_Store OpenStore(StoreIAPTabType tab)
        {
            ScreenManager.Instance.GoToStore(tab);
            Settle();
            return ScreenManager.Instance.GetScreen<UIScreen_Store>();
        }

        /// <summary>
        /// Steps until no screen transition runs, then a few frames more.
        /// </summary>
        public static void Settle(int frames = 3)
        {
            GameBoot.StepUntil(() => !ScreenManager.Instance.IsInTransition, 10);
            GameBoot.Step(frames);
        }

        public static Scenes Current
        {
            get { return ScreenManager.Instance.CurrentScreen; }
        }

        public static GameStateProxy User
        {
            get { return Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User); }
        }

        public static int Balance(CurrencyType type)
        {
            int amount;
            User.user.currency.balance.TryGetValue(type, out amount);
            return amount;
        }

        public static T Find<T>(Component root, string name) where T : Component
        {
            return root.GetComponentsInChildren<T>(true).First(c => c.name == name);
        }

        /// <summary>
        /// Presses the active button of that name below root, then lets the screens settle.
        /// </summary>
        public static void Click(Component root, string name)
        {
            root.GetComponentsInChildren<Button>(true).First(b => b.name == name && b.gameObject.activeInHierarchy).onClick.Invoke();
            Settle();
        }

        /// <summary>
        /// The name of the dialog on screen, or null.
        /// </summary>
        public static string Dialog
        {
            get
            {
                var dialogs = ModalDialogManager.Instance.Dialogs;
                return dialogs.Count > 0 ? dialogs[0].name : null;
            }
        }

        /// <summary>
        /// Presses a button of the message dialog on screen (by its label).
        /// </summary>
        public static void AnswerDialog(string label)
        {
            var dialogs = ModalDialogManager.Instance.Dialogs;
            Click(dialogs[0].shown, label);
        }
    }
}
