/*
 * Boots the game, drives the daily challenges screen through its buttons, and checks the rows and
 * labels under Root_DailyChallenges. Complete calls GetTodaysChallenges before reading
 * DailyChallengeState, so the active list is filled, and then bumps each chosen challenge's stat.
 * The tests call Complete before Open, so completed rows already show Claim when the screen comes
 * up. Child and Label reach the screen's parts by path from the root object.
 */
using System.Linq;
using System.Text.RegularExpressions;
using ClientInterfaces;
using dalnevex.soccer;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The daily challenges screen opened by the game's ScreenManager, over the DailyChallengeModel
    /// that InterfaceInjector hands it.
    /// </summary>
    public class DailyTests
    {
        private static GameStateProxy User
        {
            get { return Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User); }
        }

        /// <summary>
        /// Starts today's challenges and records, as the game would while playing, the stat each
        /// given slot's challenge counts.
        /// </summary>
        private static void Complete(params int[] slots)
        {
            InterfaceInjector.GetInterface<IDailyChallenge>().GetTodaysChallenges();
            DailyChallengeState state = User.GetDocument<DailyChallengeState>();
            foreach (int slot in slots)
            {
                // The slot indexes today's active list, and the challenge is looked up in tuning
                // by its name. Its StatPath is split on dots into the path segments passed to
                // IncrementStat.
                DailyChallengeTuningData.DailyChallenge challenge = User.tuning.dailychallenge.Challenges[state.activeList[slot].challengeName];
                User.GetDocument<AchievementStatTracker>().IncrementStat(challenge.StatDelta, challenge.StatKey, challenge.StatPath.Split('.'));
            }
        }

        private static DailyChallengeUIItem[] Open()
        {
            UpgradeTests.WaitFor(Scenes.PlayMode);
            ScreenManager.Instance.ShowScreen(Scenes.DailyChallenges);
            UpgradeTests.WaitFor(Scenes.DailyChallenges);
            return GameObject.Find("Root_DailyChallenges/Scroller").GetComponentsInChildren<DailyChallengeUIItem>();
        }

        private static Button RowButton(DailyChallengeUIItem row, string name)
        {
            return row.transform.Find(name).GetComponent<Button>();
        }

        private static GameObject Child(string path)
        {
            // In Unity, GameObject.Find skips inactive objects but Transform.Find also returns
            // inactive children. Going through the root therefore lets tests check hidden parts
            // such as AllCompleteCover.
            return GameObject.Find("Root_DailyChallenges").transform.Find(path).gameObject;
        }

        private static string Label(string path)
        {
            return Child(path).GetComponent<TextMeshProUGUI>().text;
        }

        [Fact]
        public void OneRowPerChallengeClaimAndSwap()
        {
            using (GameBoot boot = new GameBoot())
            {
                Complete(0);
                DailyChallengeUIItem[] rows = Open();
                Assert.Equal(3, rows.Length);
                Assert.Equal("1", Label("SwapInfo/Amount"));
                Assert.Matches(new Regex(@"^\d\d:\d\d:\d\d$"), Label("TimeLeftTime"));
                Assert.False(Child("AllCompleteCover").activeSelf);

                // The swap changes row 1 in place: the same component must now show a new
                // description. The single free swap then drops to 0, and every Swap button hides.
                string description = rows[1].transform.Find("Description").GetComponent<TextMeshProUGUI>().text;
                Assert.True(RowButton(rows[1], "Swap").gameObject.activeSelf);
                RowButton(rows[1], "Swap").onClick.Invoke();
                Assert.NotEqual(description, rows[1].transform.Find("Description").GetComponent<TextMeshProUGUI>().text);
                Assert.Equal("0", Label("SwapInfo/Amount"));
                Assert.All(rows, row => Assert.False(RowButton(row, "Swap").gameObject.activeSelf));

                // Comparing the sum of all balances lets the check pass whichever currency the
                // reward pays.
                int before = User.user.currency.balance.Values.Sum();
                Assert.True(RowButton(rows[0], "Claim").gameObject.activeSelf);
                RowButton(rows[0], "Claim").onClick.Invoke();
                Assert.True(User.user.currency.balance.Values.Sum() > before);
                Assert.True(rows[0].transform.Find("ClaimedCover").gameObject.activeSelf);
                Assert.False(RowButton(rows[0], "Claim").gameObject.activeSelf);
            }
        }

        [Fact]
        public void OpenedInTheLastSecondBeforeTheResetTheScreenWaitsItOut()
        {
            using (GameBoot boot = new GameBoot())
            {
                IDailyChallenge model = InterfaceInjector.GetInterface<IDailyChallenge>();
                model.GetTodaysChallenges();
                // Inside this block, server time is held half a second before the reset. After 90
                // stepped frames, the timer must read 00:00:00.
                using (new ServerTime.FreezeGun(ServerTime.UtcNow + model.GetTimeRemaining() - System.TimeSpan.FromSeconds(0.5)))
                {
                    Assert.Equal(3, Open().Length);
                    GameBoot.Step(90);
                    Assert.Equal("00:00:00", Label("TimeLeftTime"));
                }
            }
        }

        [Fact]
        public void AllClaimedShowsTheCoverAndTheNextChallengesTimer()
        {
            using (GameBoot boot = new GameBoot())
            {
                Complete(0, 1, 2);
                DailyChallengeUIItem[] rows = Open();
                // rows is replaced by the rebuilt list on each pass, and rows.Length is read again
                // each time. Each pass claims the first row still showing Claim; First throws if
                // no row shows it.
                for (int i = 0; i < rows.Length; i++)
                {
                    // Each claim shows its reward; continuing comes back to the rebuilt list.
                    RowButton(rows.First(row => RowButton(row, "Claim").gameObject.activeSelf), "Claim").onClick.Invoke();
                    UpgradeTests.WaitFor(Scenes.GeneralRewards);
                    UpgradeTests.Find<Button>("Root_GeneralRewards/Continue").onClick.Invoke();
                    UpgradeTests.WaitFor(Scenes.DailyChallenges);
                    rows = GameObject.Find("Root_DailyChallenges/Scroller").GetComponentsInChildren<DailyChallengeUIItem>();
                }
                Assert.True(Child("AllCompleteCover").activeSelf);
                Assert.False(Child("SwapInfo").activeSelf);
                Assert.Equal("New challenges in", Label("TimeLeftLabel"));
            }
        }
    }
}
