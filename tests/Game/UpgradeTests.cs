/*
 * Each test boots the game inside a GameBoot scope, adds players through debug transforms, opens
 * the upgrade screen over the home screen and drives its card scroller, buttons and dialogs by
 * invoking their handlers directly. Results are read back from the user's game state proxy, the
 * currency balance and the text of labels found by hierarchy path. Open has to run before any
 * scroller lookup, since Scroller and Entry search the live scene for the upgrade screen's
 * objects. WaitFor is also used by the view tests.
 */
using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The upgrade screen opened by the game's ScreenManager after the boot, driven through its
    /// cards and buttons.
    /// </summary>
    public class UpgradeTests
    {
        /// <summary>
        /// GameObject.Find returns null for a missing or inactive object, so a wrong path ends in a
        /// NullReferenceException here rather than a failed assert.
        /// </summary>
        internal static T Find<T>(string path) where T : Component
        {
            return GameObject.Find(path).GetComponent<T>();
        }

        internal static void WaitFor(Scenes scene)
        {
            Assert.True(GameHost.StepUntilShown(scene, 20));
        }

        private static GameStateProxy User
        {
            // Looked up on every read instead of stored, so each test sees the game of its own
            // boot.
            get { return Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User); }
        }

        private static CardScroller Scroller
        {
            get { return Find<CardScroller>("Root_Upgrade/CardScroller"); }
        }

        /// <summary>
        /// Opens the upgrade screen from the home screen with the player's card in the given mode.
        /// </summary>
        private static void Open(string playerId, UpgradeScreenType type)
        {
            // The home screen must be shown first; the upgrade screen is then set up in the show
            // callback with its mode and player, and the wait after it makes sure its objects
            // exist before the scroller is used.
            WaitFor(Scenes.PlayMode);
            ScreenManager.Instance.ShowScreen<UIScreen_Upgrade>("Default_In", "Default_Out", screen =>
                screen.Setup(new UIScreen_Upgrade.SetupParams { ScreenType = type, PlayerId = playerId }));
            WaitFor(Scenes.Upgrade);
        }

        /// <summary>
        /// The shown scroller entry of the item (scrolled into view).
        /// </summary>
        private static CardProxy Entry(InventoryItemData item)
        {
            // DisplayedItems holds only the entries in view, so the item's index is scrolled to
            // first; First throws if the item still isn't among them.
            Scroller.ScrollToIndex(Scroller.GetCardIndex(item), true);
            return Scroller.DisplayedItems.Cast<CardProxy>().First(e => e.GetDockedCard().GetItemData() == item);
        }

        private static string Label(string path)
        {
            return Find<TextMeshProUGUI>(path).text;
        }

        private static void Confirm()
        {
            // The click handler runs directly, without going through UI input.
            Find<Button>("Root_Upgrade/Confirm").onClick.Invoke();
        }

        private static List<string> DialogNames()
        {
            return ModalDialogManager.Instance.Dialogs.Select(d => d.name).ToList();
        }

        [Fact]
        public void TrainPicksFodderUpToTheLimitFusesAndShowsTheResults()
        {
            using (GameBoot boot = new GameBoot())
            {
                // Twenty-one Bronze cards: one more than the pick limit, so one stays unpicked for
                // the over-limit click below.
                for (int i = 0; i < 21; i++)
                {
                    boot.Game.DoTransform(TransformApi.__DebugCreateBronzePlayer);
                }
                PlayerData basePlayer = User.players[User.userTeam.lineup.players[0]];
                Open(basePlayer._id, UpgradeScreenType.Train);

                // A long press picks every card of that rank, up to the tuning's limit (20).
                Entry(Scroller.GetItemList()[0]).OnLongPress();
                Assert.Equal(20, Scroller.SelectedItems.Count);
                // 200 for 20 cards is 10 per Bronze card.
                Assert.Equal("200", Label("Root_Upgrade/Confirm/Cost/Label"));
                // Clicking an unpicked card at the limit leaves the count at 20 and raises the
                // limit dialog instead.
                Entry(Scroller.GetItemList().First(i => !Scroller.SelectedItems.Contains(i))).OnClick();
                Assert.Equal(20, Scroller.SelectedItems.Count);
                Assert.Contains("DialogCardLimitReached", DialogNames());

                Confirm();
                WaitFor(Scenes.PlayerResults);
                // Twenty cards give 500 xp (25 each) and cost 200 of the 1000 balance; the 7 boot
                // players plus 21 created minus 20 fused leave 8.
                Assert.Equal(500, (int)User.players[basePlayer._id].xp);
                Assert.Equal(800, User.user.currency.balance[CurrencyType.Standard]);
                Assert.Equal(8, User.players.All.Count);
                Assert.Equal("+500", Label("Root_PlayerResults/XpGain"));

                Find<Button>("Root_PlayerResults/Continue").onClick.Invoke();
                WaitFor(Scenes.Upgrade);
                // Back on the upgrade screen only one card is left to pick.
                Assert.Single(Scroller.GetItemList());
            }
        }

        private static PlayerData NewPlayer(GameStateManager game, string templateId)
        {
            return game.DoTransformWithResult(TransformApi.__DebugCreateAndReturnPlayer, new TransformApi.CreatePlayerByTemplateIdParams { TemplateId = templateId }).playerCard;
        }

        [Fact]
        public void CombineEvolvesTheCardWithItsPickedTwin()
        {
            using (GameBoot boot = new GameBoot())
            {
                PlayerData basePlayer = User.players[User.userTeam.lineup.players[0]];
                PlayerData twin = NewPlayer(boot.Game, basePlayer.templateId);
                Open(basePlayer._id, UpgradeScreenType.Combine);
                // In Combine mode the twin, sharing the base card's template, is picked as soon as
                // the screen opens.
                Assert.Equal(new InventoryItemData[] { twin }, Scroller.SelectedItems);
                Assert.Equal("200", Label("Root_Upgrade/Confirm/Cost/Label"));

                Confirm();
                WaitFor(Scenes.PlayerResults);
                // The base card evolves, the twin is gone from the players, and the 200 cost is
                // charged.
                Assert.NotEqual(EvolutionState.Normal, User.players[basePlayer._id].evolutionState);
                Assert.Null(User.players[twin._id]);
                Assert.Equal(800, User.user.currency.balance[CurrencyType.Standard]);
            }
        }

        [Fact]
        public void CombineFromTheBenchCardKeepsTheLineupCard()
        {
            using (GameBoot boot = new GameBoot())
            {
                PlayerData lineupPlayer = User.players[User.userTeam.lineup.players[0]];
                PlayerData bench = NewPlayer(boot.Game, lineupPlayer.templateId);
                // Opened on the bench twin; the evolution still lands on the lineup card and the
                // bench card is removed, so the lineup keeps its id.
                Open(bench._id, UpgradeScreenType.Combine);
                Confirm();
                WaitFor(Scenes.PlayerResults);
                Assert.NotEqual(EvolutionState.Normal, User.players[lineupPlayer._id].evolutionState);
                Assert.Null(User.players[bench._id]);
                Assert.Contains(lineupPlayer._id, User.userTeam.lineup.players);
            }
        }

        [Fact]
        public void CombineFromTheBenchCardWithTooLittleCurrencyKeepsShowingTheBenchCard()
        {
            using (GameBoot boot = new GameBoot())
            {
                PlayerData lineupPlayer = User.players[User.userTeam.lineup.players[0]];
                PlayerData bench = NewPlayer(boot.Game, lineupPlayer.templateId);
                // Takes the whole 1000 balance, leaving 0 so the combine cannot be paid.
                boot.Game.DoTransform(TransformApi.__DebugAddToCurrency, new TransformApi.__DebugCurrencyParams { StandardAmt = -1000 });
                Open(bench._id, UpgradeScreenType.Combine);
                Confirm();
                Assert.Contains("DialogNotEnoughBucks", DialogNames());
                Assert.Equal(0, User.user.currency.balance[CurrencyType.Standard]);
                // The failed confirm leaves the screen docked on the bench card, not the lineup
                // card.
                Assert.Equal(bench._id, Find<CardProxy>("Root_Upgrade/CardProxy").GetDockedCard().GetId());
            }
        }

        [Fact]
        public void SwapPutsThePickedBenchPlayerIntoTheLineup()
        {
            using (GameBoot boot = new GameBoot())
            {
                PlayerData lineupPlayer = User.players[User.userTeam.lineup.players[0]];
                PlayerData bench = NewPlayer(boot.Game, lineupPlayer.templateId);
                Open(lineupPlayer._id, UpgradeScreenType.Swap);
                // Picks the replacement; after the confirm the screen returns home with global
                // input back on.
                Entry(bench).OnClick();
                Confirm();
                WaitFor(Scenes.PlayMode);
                Assert.Contains(bench._id, User.userTeam.lineup.players);
                Assert.DoesNotContain(lineupPlayer._id, User.userTeam.lineup.players);
                Assert.True(ScreenManager.Instance.IsGlobalInputEnabled());
            }
        }

        [Fact]
        public void TrainWithTooLittleCurrencyShowsTheBucksDialogAndKeepsThePicks()
        {
            using (GameBoot boot = new GameBoot())
            {
                // Six Legend cards cost 1200 to fuse; the team has 1000.
                for (int i = 0; i < 7; i++)
                {
                    boot.Game.DoTransform(TransformApi.__DebugCreatePlayer, new TransformApi.CreatePlayerParams { role = PlayerRole.QB, rank = ItemRank.Legend });
                }
                // The base is one of the seven Legend cards, which leaves six to pick at 200 each.
                PlayerData basePlayer = User.players.All.First(p => p.rank == ItemRank.Legend);
                Open(basePlayer._id, UpgradeScreenType.Train);
                foreach (InventoryItemData item in Scroller.GetItemList())
                {
                    Entry(item).OnClick();
                }
                Assert.Equal("1200", Label("Root_Upgrade/Confirm/Cost/Label"));
                Confirm();
                Assert.Contains("DialogNotEnoughBucks", DialogNames());
                // The refused confirm stays on the upgrade screen, keeps all six picks and charges
                // nothing.
                Assert.Equal(Scenes.Upgrade, ScreenManager.Instance.CurrentScreen);
                Assert.Equal(6, Scroller.SelectedItems.Count);
                Assert.Equal(1000, User.user.currency.balance[CurrencyType.Standard]);

                // Yes goes to the store; coming back, the card and its picks are as they were.
                StoreKit.AnswerDialog("Yes");
                WaitFor(Scenes.Store);
                // Going back returns to the upgrade screen, which must restore the base card and
                // its picks.
                Assert.True(ScreenManager.Instance.TransitionToPreviousScreen());
                WaitFor(Scenes.Upgrade);
                Assert.Equal(6, Scroller.SelectedItems.Count);
                Assert.Equal("1200", Label("Root_Upgrade/Confirm/Cost/Label"));
                Assert.Equal(basePlayer._id, Find<CardProxy>("Root_Upgrade/CardProxy").GetDockedCard().GetId());
            }
        }

        [Fact]
        public void NoMorePicksOnceTheCardWouldReachItsMaxLevel()
        {
            using (GameBoot boot = new GameBoot())
            {
                for (int i = 0; i < 6; i++)
                {
                    boot.Game.DoTransform(TransformApi.__DebugCreatePlayer, new TransformApi.CreatePlayerParams { role = PlayerRole.QB, rank = ItemRank.Legend });
                }
                // Here the base is a Bronze lineup card and all six Legend cards are offered; the
                // sixth click is refused.
                PlayerData basePlayer = User.players[User.userTeam.lineup.players[0]];
                Open(basePlayer._id, UpgradeScreenType.Train);
                foreach (InventoryItemData item in Scroller.GetItemList())
                {
                    Entry(item).OnClick();
                }
                // Five Legend cards (200 xp each) take a Bronze card to its last level (1000 xp).
                Assert.Equal(5, Scroller.SelectedItems.Count);
                Assert.Contains("DialogCardLimitReached", DialogNames());
                // The dialog names the player, the level and the rank.
                TextMeshProUGUI[] labels = ModalDialogManager.Instance.Dialogs[0].shown.GetComponentsInChildren<TextMeshProUGUI>();
                // The first two labels of the first open dialog are its title and body.
                Assert.Equal(new[] { "Max Level Reached", basePlayer.firstName + " " + basePlayer.lastName + " reaches level 5, the highest a Bronze player can reach. More cards would add nothing." },
                    labels.Take(2).Select(l => l.text));
            }
        }
    }
}
