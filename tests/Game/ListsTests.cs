/*
 * Each test here boots a fresh game, sets up the daily cup's tournament state through transforms
 * or the test server, then opens the tournament rewards list in leaderboard or milestone mode. It
 * then reads the screen's scroller rows in their on-screen order. EnterDailyCup must run before
 * OpenRewards, because the screen opens for whatever tournament the TournamentManager has
 * selected. Rows turns the scroller's displayed items into their models, so the assertions compare
 * reward data rather than views.
 */
using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using Newtonsoft.Json.Linq;
using SportsData;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The tournament rewards list opened by the game's ScreenManager, and the scrollers under it.
    /// </summary>
    public class ListsTests
    {
        /// <summary>
        /// Resolved on every access rather than stored, so no static field keeps a manager from an
        /// earlier test's boot.
        /// </summary>
        private static GameStateManager Game
        {
            get { return Manager<GameStateManager>.Instance; }
        }

        /// <summary>
        /// Enters the daily cup and waits until the server holds the entry.
        /// </summary>
        private static void EnterDailyCup(GameBoot boot)
        {
            UpgradeTests.WaitFor(Scenes.PlayMode);
            // The entry is applied locally first; the send below carries it to the server.
            Game.DoTransform(TransformApi.EnterTournament, new TransformApi.EnterTournamentParams { TournamentName = "daily_cup" });
            bool valid = false;
            // Only the callback's validity flag is kept, so a rejected entry leaves valid false
            // and the StepUntil assert fails.
            Game.SendCurrentTransactionToServer("Test", true, (error, v, id) => valid = v);
            Assert.True(GameBoot.StepUntil(() => valid));
            // The rewards screen in OpenRewards opens for the selected tournament, so this
            // selection decides which list appears.
            Assert.True(TournamentManager.Instance().SetSelectedTournament("daily_cup", true));
        }

        private static GeneralRewardScroller<GeneralRewardBase> OpenRewards(UIScreen_TournamentRewardsList.TournamentRewardsType type)
        {
            // The screen is built from the manager's selected tournament, so the caller must
            // already have selected one.
            ScreenManager.Instance.GoToSelectedTournamentRewards(TournamentManager.Instance(), true, type);
            UpgradeTests.WaitFor(Scenes.TournamentRewardsList);
            return UpgradeTests.Find<GeneralRewardScroller<GeneralRewardBase>>("Root_TournamentRewardsList/Scroller");
        }

        private static List<GeneralRewardBase> Rows(GeneralRewardScroller<GeneralRewardBase> scroller)
        {
            // DisplayedItems is sorted by sibling index, which is the hierarchy order, so row 0 is
            // the topmost view whatever order the scroller keeps its items in. Each model is read
            // from the item's ScrollerItemViewModel component.
            return scroller.DisplayedItems.OrderBy(item => item.transform.GetSiblingIndex())
                .Select(item => item.GetComponent<ScrollerItemViewModel<GeneralRewardBase>>().Model).ToList();
        }

        [Fact]
        public void LeaderboardRewardsByTierJumpToThePlayersTier()
        {
            using (GameBoot boot = new GameBoot())
            {
                EnterDailyCup(boot);
                // A rival with more points puts the player second: the "2-10" tier.
                JObject rival = boot.Server.GetTeamState(Game.GetLocalTeamId());
                // Only the points are changed on the fetched copy before it is stored under the id
                // "rival". The rival is otherwise the local team's own state.
                rival["tournamentStates"]["tournaments"]["daily_cup"]["Points"] = 100;
                boot.Server.PutTeamState("rival", rival);

                GeneralRewardScroller<GeneralRewardBase> scroller = OpenRewards(UIScreen_TournamentRewardsList.TournamentRewardsType.LeaderboadRewards);
                // Three tiers in order. HighlightedIndex 1 below is the "2-10" row, which holds
                // the player's rank of 2.
                Assert.Equal(new[] { "1", "2-10", "11+" }, Rows(scroller).Select(r => r.RewardTierKey));
                Assert.Equal(1, scroller.HighlightedIndex);
                // The milestone points header stays hidden for leaderboard rewards; the milestone
                // test reads the same object's text.
                Assert.False(GameObject.Find("Root_TournamentRewardsList").transform.Find("MilestonePoints").gameObject.activeSelf);
            }
        }

        [Fact]
        public void ARewardShownBeforeItIsWonLeavesTheTransactionAlone()
        {
            using (GameBoot boot = new GameBoot())
            {
                UpgradeTests.WaitFor(Scenes.PlayMode);
                // The cup's first-place ladder reward is wrapped for display without the player
                // winning anything.
                LadderReward first = Game.tuning.tournament.TournamentDict["daily_cup"].Snapshot.PlaceRewards["1"];
                TournamentReward reward = new TournamentReward("Daily Cup", first);
                Assert.Equal(50, reward.Rewards.Currency[CurrencyType.Premium]);
                Assert.Single(reward.Rewards.PlayerCards);
                Assert.Equal(0, reward.CalculatePrefabIndex());

                // The next transaction creates a player with the id it recorded, as the server's replay does.
                Game.DoTransform(TransformApi.__DebugCreateBronzePlayer);
                bool answered = false, valid = false;
                // answered and valid are kept apart, so a rejected transaction fails on
                // Assert.True(valid) instead of being read as a timeout in StepUntil.
                Game.SendCurrentTransactionToServer("Test", true, (error, v, id) => { answered = true; valid = v; });
                Assert.True(GameBoot.StepUntil(() => answered));
                Assert.True(valid);
            }
        }

        [Fact]
        public void MilestoneRewardsByPointsJumpToTheFirstUnclaimed()
        {
            using (GameBoot boot = new GameBoot())
            {
                EnterDailyCup(boot);
                // Adds the 20 points first, so the points_20 milestone has been reached when it is
                // claimed on the next line.
                Game.DoTransform(TransformApi.__DebugAddTournamentPoints, new TransformApi.__DebugAddTournamentPointsParams { tournamentId = "daily_cup", points = 20 });
                Game.DoTransformWithResult(TransformApi.ClaimTournamentMilestoneReward, new TransformApi.ClaimTournamentMilestoneRewardInput { TournamentName = "daily_cup", rewardIds = new List<string> { "points_20" } });

                GeneralRewardScroller<GeneralRewardBase> scroller = OpenRewards(UIScreen_TournamentRewardsList.TournamentRewardsType.MilestoneRewards);
                List<GeneralRewardBase> rows = Rows(scroller);
                Assert.Equal(new[] { 20, 50 }, rows.Select(r => r.TargetPoint));
                Assert.Equal(new[] { GeneralRewardState.Claimed, GeneralRewardState.InProgress }, rows.Select(r => r.State));
                // Index 1 is the InProgress row for 50 points, the first one not yet claimed.
                Assert.Equal(1, scroller.HighlightedIndex);
                Assert.Contains("20", UpgradeTests.Find<TextMeshProUGUI>("Root_TournamentRewardsList/MilestonePoints/Text").text);

                // A row's tap reaches the list's listeners; leaving the screen clears the rows.
                GeneralRewardsScrollerViewModel list = UpgradeTests.Find<GeneralRewardsScrollerViewModel>("Root_TournamentRewardsList/RewardsScrollerVM");
                GeneralRewardBase selected = null;
                list.OnItemSelectedEvent += reward => selected = reward;
                // The view is found by matching its model to rows[0] by reference, not by position
                // in DisplayedItems.
                ScrollerItemViewModel<GeneralRewardBase> first = scroller.DisplayedItems.First(item => item.GetComponent<ScrollerItemViewModel<GeneralRewardBase>>().Model == rows[0]).GetComponent<ScrollerItemViewModel<GeneralRewardBase>>();
                first.OnItemSelected();
                Assert.Same(rows[0], selected);
                ScreenManager.Instance.GoHome();
                UpgradeTests.WaitFor(Scenes.PlayMode);
                // Going home unbinds each item's model and empties the scroller, so the old view
                // no longer holds row data.
                Assert.Null(first.Model);
                Assert.Empty(scroller.DisplayedItems);
            }
        }
    }
}
