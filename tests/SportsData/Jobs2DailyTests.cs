/*
 * Covers the time-bound daily features, each run inside SportsDataFixture.At so that transforms
 * see a chosen clock. Daily challenges are driven through DailyChallengeModel: offer, completion,
 * claim, a single swap, and carry-over of an unclaimed challenge. The tests also cover the weekly
 * daily-reward cycle and a daily trophy played against generated rivals whose table is replayed
 * from a saved seed. Complete raises a challenge's tracked stat directly, so a challenge can be
 * finished without playing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClientInterfaces;
using dortelor.tech;
using SportsData;
using Xunit;

namespace Tests
{
    public class Jobs2DailyTests
    {
        /// <summary>
        /// One day after Start, used for the second claim of a reward cycle.
        /// </summary>
        private static readonly DateTime Saturday = SportsDataFixture.Start.AddDays(1);

        /// <summary>
        /// Moves a challenge's stat on by its goal, as the match, purchase and card transforms
        /// count their stats.
        /// </summary>
        private static void Complete(SportsDataFixture f, string challenge)
        {
            var data = f.Params.tuning.dailychallenge.Challenges[challenge];
            // StatPath is dot-separated and is split into the segments IncrementStat takes. The
            // delta is the challenge's own StatDelta, so one call finishes it.
            f.Proxy.GetDocument<AchievementStatTracker>().IncrementStat(data.StatDelta, data.StatKey, data.StatPath.Split('.'));
        }

        [Fact]
        public void DailyChallengesAreOfferedClaimedOnceAndSwappedWhileSwapsLast()
        {
            var f = new SportsDataFixture();
            SportsDataFixture.At(SportsDataFixture.Start, () => {
                var model = new DailyChallengeModel(f.Manager, f.Proxy, f.Params.tuning.dailychallenge);
                List<IDailyChallengeInstance> today = model.GetTodaysChallenges();
                Assert.Equal(3, today.Count);
                var names = f.Proxy.GetDocument<DailyChallengeState>().activeList.Select(c => c.challengeName).ToList();
                // The three active challenges always have distinct names.
                Assert.Equal(3, names.Distinct().Count());
                Assert.Equal(0, model.GetClaimableChallengesCount());
                Assert.Equal("12:00:00", model.GetTimeLeftInTheDay());
                Assert.Equal(1, model.GetSwapsLeft());

                // A finished challenge is claimable once and pays the reward it shows.
                Complete(f, names[0]);
                Assert.Equal(1, model.GetClaimableChallengesCount());
                Assert.True(today[0].IsClaimable());
                GeneralReward shown = today[0].GetReward();
                // The balance is copied before the claim so claimed amounts can be checked as
                // deltas. get(key, 0) treats a currency with no balance entry as zero.
                var before = new CurrencyDict(f.Proxy.user.currency.balance);
                GeneralReward paid = today[0].ClaimChallengeReward();
                Assert.Equal(shown.Currency, paid.Currency);
                foreach (var kv in paid.Currency)
                {
                    Assert.Equal(before.get(kv.Key, 0) + kv.Value, f.Balance(kv.Key));
                }
                // A second claim of the same challenge is refused with an exception.
                Assert.Throws<InvalidTransformationException>(() => today[0].ClaimChallengeReward());

                // One swap a day: the new challenge is none of today's; a second swap is refused.
                IDailyChallengeInstance swapped = today[1].SwapChallenge();
                // The swap replaces the challenge held in slot 1, so the new name is looked up by
                // that slot.
                string newName = f.Proxy.GetDocument<DailyChallengeState>().activeList.Single(c => c.challengeSlot == 1).challengeName;
                Assert.DoesNotContain(newName, names);
                Assert.Equal(0, model.GetSwapsLeft());
                Assert.False(swapped.IsSwappable());
                // Both refusal paths are checked: the model's swap throws a plain Exception, while
                // the SkipChallenge transform throws InvalidTransformationException.
                Assert.Throws<Exception>(() => swapped.SwapChallenge());
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.SkipChallenge, new TransformApi.SkipChallengeParams() { challengeName = newName }));
            });

            // The next day brings new challenges and a new swap; one claimable but unclaimed stays.
            string kept = null;
            SportsDataFixture.At(SportsDataFixture.Start.AddHours(1), () => {
                var state = f.Proxy.GetDocument<DailyChallengeState>();
                // Slot 2's challenge is completed here but left unclaimed, so it can be followed
                // through the next days.
                kept = state.activeList.Single(c => c.challengeSlot == 2).challengeName;
                Complete(f, kept);
                // The menu badge's count marks it claimable.
                Assert.Equal(1, new DailyChallengeModel(f.Manager, f.Proxy, f.Params.tuning.dailychallenge).GetClaimableChallengesCount());
            });
            // Carried from day to day, it is never picked again beside itself, and it pays when claimed.
            for (int day = 1; day <= 4; day++)
            {
                SportsDataFixture.At(SportsDataFixture.Start.AddDays(day), () => {
                    var model = new DailyChallengeModel(f.Manager, f.Proxy, f.Params.tuning.dailychallenge);
                    List<IDailyChallengeInstance> today = model.GetTodaysChallenges();
                    var state = f.Proxy.GetDocument<DailyChallengeState>();
                    Assert.Equal(1, model.GetSwapsLeft());
                    var carried = state.activeList.Single(c => c.challengeSlot == 2);
                    Assert.Equal(kept, carried.challengeName);
                    Assert.True(carried.carryOver);
                    Assert.Equal(3, state.activeList.Select(c => c.challengeName).Distinct().Count());
                    // At each whole day after Start, twelve hours remain, matching the 12:00:00
                    // reported at Start.
                    Assert.Equal(TimeSpan.FromHours(12), model.GetTimeRemaining());
                    if (day == 4)
                    {
                        var before = new CurrencyDict(f.Proxy.user.currency.balance);
                        GeneralReward paid = today[2].ClaimChallengeReward();
                        Assert.NotEmpty(paid.Currency);
                        // Every currency in the payout lands in the balance as an exact delta from
                        // the copy taken before the claim.
                        Assert.All(paid.Currency, kv => Assert.Equal(before.get(kv.Key, 0) + kv.Value, f.Balance(kv.Key)));
                    }
                });
            }
        }

        [Fact]
        public void ADailyRewardIsClaimedOnceADayAndTheNextDayAdvances()
        {
            var f = new SportsDataFixture();
            var claim = new TransformApi.ClaimDailyRewardParams();
            int standard = f.Balance(CurrencyType.Standard);
            SportsDataFixture.At(SportsDataFixture.Start, () => {
                // A claim needs a running cycle, so the cycle is started first.
                f.Do(TransformApi.StartDailyRewardCycle, new TransformApi.StartDailyRewardCycleParams());
                Assert.Equal(DailyRewardClaimResult.OK, f.Proxy.GetDocument<DailyRewardState>().CheckDailyReward(SportsDataFixture.Start.Ticks));
                f.Do(TransformApi.ClaimDailyReward, claim);
                Assert.Equal(standard + 100, f.Balance(CurrencyType.Standard));
                // After the day's claim, CheckDailyReward reports ErrorRewardClaimed for the same
                // time, and the transform itself throws.
                Assert.Equal(DailyRewardClaimResult.ErrorRewardClaimed, f.Proxy.GetDocument<DailyRewardState>().CheckDailyReward(SportsDataFixture.Start.Ticks));
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.ClaimDailyReward, claim));
            });
            SportsDataFixture.At(Saturday, () => {
                // A running cycle is not restarted.
                f.Do(TransformApi.StartDailyRewardCycle, new TransformApi.StartDailyRewardCycleParams());
                f.Do(TransformApi.ClaimDailyReward, claim);
                // The second day's claim adds 150, so the running total is 250 over the start.
                Assert.Equal(standard + 250, f.Balance(CurrencyType.Standard));
            });
            // The week's cycle ends on Monday; a claim after it is refused until a new cycle starts.
            DateTime monday = new DateTime(2024, 3, 4, 9, 0, 0);
            SportsDataFixture.At(monday, () => {
                Assert.Equal(DailyRewardClaimResult.ErrorRewardExpired, f.Proxy.GetDocument<DailyRewardState>().CheckDailyReward(monday.Ticks));
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.ClaimDailyReward, claim));
                f.Do(TransformApi.StartDailyRewardCycle, new TransformApi.StartDailyRewardCycleParams());
                f.Do(TransformApi.ClaimDailyReward, claim);
                // The first claim of the new cycle adds 100, taking the total from 250 to 350.
                Assert.Equal(standard + 350, f.Balance(CurrencyType.Standard));
            });
        }

        [Fact]
        public void ADailyTrophyIsPlayedAgainstASeededTableAndPaysByRank()
        {
            var f = new SportsDataFixture();
            var tuning = f.Params.tuning;
            var r = new dortelor.tech.hhRandom(9);
            // The used list starts with the user's team name, and each rival's name is added as it
            // is made, so no two rows share a name.
            var used = new List<string> { f.Proxy.userTeam.name };
            var rivals = new List<DailyTrophyTeam>();
            // Counting from 1 leaves one row for the user, so rivals plus user fill TableSize,
            // which is eight in the table checked below.
            for (int i = 1; i < tuning.dailytrophy.Setup.TableSize; i++)
            {
                var team = DailyTrophyTeam.Create(tuning.teamnames.TeamNames, r, used);
                used.Add(team.name);
                rivals.Add(team);
            }
            DateTime start = SportsDataFixture.Start;
            SportsDataFixture.At(start, () =>
                f.Do(TransformApi.CreateDailyTrophy, new TransformApi.CreateDailyTrophyParams() { opponents = rivals, dailyTrophyType = DailyTrophyType.Standard }));

            // A lost trophy match costs its entry fee and counts in the user's row.
            int standard = f.Balance(CurrencyType.Standard);
            ScoreResults score = null;
            SportsDataFixture.At(start.AddHours(2), () => {
                Assert.True(Jobs2MatchTests.StartMatch(f, GameType.DAILY_TROPHY, "Amateur"));
                // Starting the trophy match charges the 25 Standard entry fee up front.
                Assert.Equal(standard - 25, f.Balance(CurrencyType.Standard));
                for (int i = 0; i < 7; i++)
                {
                    f.Do(TransformApi.MomentFailed);
                }
                score = f.Do(TransformApi.WriteMatchResults, new TransformApi.WriteMatchResultsParams()).ScoreResults;
            });
            SeasonRecord row = f.Proxy.GetDocument<DailyTrophyState>().userRecord;
            Assert.Equal(1, row.Losses);
            // The row counts goals, as the rivals' rows do, not the points of the score.
            Assert.Equal(new[] { score.PlayerGoals, score.OpponentGoals }, new[] { row.GoalsScored, row.GoalsConceded });

            // The rivals' games are replayed from the saved seed: the same time gives the same table,
            // and more of their games have been played later in the day.
            SportsDataFixture.At(start.AddHours(6), () => {
                // Two updates at the same time give identical tables, since the rivals' games are
                // replayed from the saved seed rather than drawn afresh.
                var midday = DailyTrophySim.UpdateDailyTrophy(f.Proxy, new SportsTimeTicks(start.AddHours(6)));
                var again = DailyTrophySim.UpdateDailyTrophy(f.Proxy, new SportsTimeTicks(start.AddHours(6)));
                Assert.Equal(8, midday.sortedTable.Count);
                Assert.Equal(midday.sortedTable.Select(e => e.team.name + e.record), again.sortedTable.Select(e => e.team.name + e.record));
                var evening = DailyTrophySim.UpdateDailyTrophy(f.Proxy, new SportsTimeTicks(start.AddHours(23)));
                // The comparison is greater-or-equal because later in the day the rivals may have
                // played the same number of games.
                Assert.True(evening.sortedTable.Sum(e => e.record.GamesPlayed) >= midday.sortedTable.Sum(e => e.record.GamesPlayed));

                // Claiming while the trophy is still running is refused.
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.ClaimDailyTrophyReward, new TransformApi.ClaimDailyTrophyRewardParams()));
            });

            int rank = 0;
            SportsDataFixture.At(start.AddDays(1), () => {
                var final = DailyTrophySim.UpdateDailyTrophy(f.Proxy, new SportsTimeTicks(start.AddDays(1)));
                rank = final.GetRank(final.userEntry);
                var result = f.Do(TransformApi.ClaimDailyTrophyReward, new TransformApi.ClaimDailyTrophyRewardParams());
                Assert.Equal(rank, result.finalRank);
                // Only ranks 1 to 3 receive a reward, one each.
                Assert.Equal(rank <= 3 ? 1 : 0, result.rewards.Count);
            });
            // The claim removes DailyTrophyState and adds the result to the team's all-time record
            // for this trophy type: one game played, counted as a win only at rank 1.
            Assert.Null(f.Proxy.GetDocument<DailyTrophyState>());
            SeasonRecord alltime = f.Proxy.userTeam.dailyTrophyAlltime[DailyTrophyType.Standard];
            Assert.Equal(rank == 1 ? 1 : 0, alltime.Wins);
            Assert.Equal(1, alltime.GamesPlayed);
        }
    }
}
