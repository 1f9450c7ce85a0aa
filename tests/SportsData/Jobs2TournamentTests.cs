/*
 * Checks tournament scheduling and play against the shipped tuning, using the shared fixture's
 * frozen start time. One test asks TournamentStartData which instances are running or upcoming at
 * that time, with no tournament entered yet. Two tests drive a fixture's team through the
 * transform API: entering, playing a lost match, reaching and claiming a milestone, finalizing,
 * and having a second or unknown entry refused. The last test works out the standard point
 * system's total for a hand-built won match, then scales it by bonus multipliers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SportsData;
using Xunit;

namespace Tests
{
    public class Jobs2TournamentTests
    {
        [Fact]
        public void SchedulesListTheRunningDailyCupAndTheNextWeekendEvent()
        {
            var tournament = SportsDataFixture.Tuning.tournament;
            DateTime friday = SportsDataFixture.Start;

            // An empty TournamentStates is passed, so the running tournaments are found from the
            // schedule alone, not from anything the team has entered.
            var current = TournamentStartData.GetCurrentTournaments(tournament.TournamentDict, friday, tournament.UpcomingStartTimeWindow, new TournamentStates());
            var daily = Assert.Single(current);
            Assert.Equal("daily_cup", daily.Name);
            // The daily cup's running instance began at midnight of the start day, not at the
            // fixture's noon start time.
            Assert.Equal(friday.Date, daily.StartTime);

            var upcoming = TournamentStartData.GetUpcomingTournaments(tournament.TournamentDict, friday, tournament.UpcomingStartTimeWindow);
            var weekend = Assert.Single(upcoming);
            Assert.Equal("weekly_event", weekend.Name);
            // Only the weekend event starting the next day falls inside the upcoming-start window;
            // the daily cup is already running, so it is not listed here.
            Assert.Equal(new DateTime(2024, 3, 2), weekend.StartTime);
            // The upcoming instance has its own key, not the one of the weekend before.
            string lastWeekend = TournamentStartData.CreateTournamentUID("weekly_event", tournament.TournamentDict["weekly_event"], new DateTime(2024, 2, 25));
            Assert.NotNull(lastWeekend);
            Assert.NotEqual(lastWeekend, weekend.UID);
        }

        [Fact]
        public void EnterPlayClaimMilestoneAndFinalizeATournament()
        {
            var f = new SportsDataFixture();
            var enter = new TransformApi.EnterTournamentParams() { TournamentName = "daily_cup" };
            SportsDataFixture.At(SportsDataFixture.Start, () => f.Do(TransformApi.EnterTournament, enter));
            // The state is fetched once and read again after later transforms, so the asserts
            // below see points, games and achievements that those transforms change on this same
            // object.
            TournamentState state = f.Proxy.GetDocument<TournamentStates>()["daily_cup"];
            Assert.Equal(ActiveTournamentState.Started, state.GetActiveState(SportsDataFixture.Start));

            // A lost tournament match: every moment fails.
            TransformApi.WriteMatchResultsOutParams result = default(TransformApi.WriteMatchResultsOutParams);
            SportsDataFixture.At(SportsDataFixture.Start.AddMinutes(1), () => {
                // StartMatch returns true once a tournament match for the daily cup has started,
                // so the moment transforms below apply to that match.
                Assert.True(Jobs2MatchTests.StartMatch(f, GameType.TOURNAMENT, "Amateur", "daily_cup"));
                for (int i = 0; i < 7; i++)
                {
                    f.Do(TransformApi.MomentFailed);
                }
                result = f.Do(TransformApi.WriteMatchResults, new TransformApi.WriteMatchResultsParams());
            });
            Assert.Equal(MatchResult.Loss, result.ScoreResults.MatchResult);
            // The loss is worth 1 point, and the same total must be both returned in the match
            // result and added to the tournament state.
            int lossPoints = f.Params.tuning.tournament.PointSystems["standard"].GetTotalPoints(result);
            Assert.Equal(1, lossPoints);
            Assert.Equal(lossPoints, result.TournamentPoints);
            Assert.Equal(lossPoints, state.Points);
            Assert.Equal(1, state.GetGamesPlayed());

            // 20 points unlock the first milestone; it pays once.
            f.Do(TransformApi.__DebugAddTournamentPoints, new TransformApi.__DebugAddTournamentPointsParams() { tournamentId = "daily_cup", points = 19 });
            Assert.True(state.AchievementState.HasAchieved("points_20"));
            int standard = f.Balance(CurrencyType.Standard);
            var claim = new TransformApi.ClaimTournamentMilestoneRewardInput() { TournamentName = "daily_cup", rewardIds = new List<string> { "points_20" } };
            // The first claim returns one granted reward and adds 200 standard currency; the
            // repeat claim returns nothing, so a milestone cannot be paid twice.
            Assert.Single(f.Do(TransformApi.ClaimTournamentMilestoneReward, claim));
            Assert.Equal(standard + 200, f.Balance(CurrencyType.Standard));
            Assert.Empty(f.Do(TransformApi.ClaimTournamentMilestoneReward, claim));

            // Before the finalize time the tournament cannot be finalized; after it, the place
            // reward is paid and the state archived.
            var finalize = new TransformApi.FinalizeTournamentParams() { TournamentName = "daily_cup", TournamentUID = state.UID, PlaceRewardKey = "11+" };
            // At EndTime the finalize span has not passed yet, so finalizing is refused.
            SportsDataFixture.At(state.TournamentInstanceData.EndTime, () =>
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.FinalizeTournament, finalize)));
            SportsDataFixture.At(state.FinalizeSpanTicks.DateTime, () => f.Do(TransformApi.FinalizeTournament, finalize));
            // The balance is 400 above the earlier reading: 200 from the milestone and 200 from
            // the 11+ place reward.
            Assert.Equal(standard + 400, f.Balance(CurrencyType.Standard));
            Assert.False(f.Proxy.GetDocument<TournamentStates>().ContainsKey("daily_cup"));
        }

        [Fact]
        public void EnteringTwiceOrAnUnscheduledTournamentIsRefused()
        {
            var f = new SportsDataFixture();
            var enter = new TransformApi.EnterTournamentParams() { TournamentName = "daily_cup" };
            SportsDataFixture.At(SportsDataFixture.Start, () => {
                f.Do(TransformApi.EnterTournament, enter);
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.EnterTournament, enter));
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.EnterTournament, new TransformApi.EnterTournamentParams() { TournamentName = "no_such_cup" }));
            });
        }

        [Fact]
        public void PointsAddResultGoalsShutoutMomentsAndStreakThenScaleByBonuses()
        {
            TournamentPointSystem standard = SportsDataFixture.Tuning.tournament.PointSystems["standard"];
            var won = new TransformApi.WriteMatchResultsOutParams() {
                ScoreResults = new ScoreResults() {
                    MatchResult = MatchResult.Win, PlayerGoals = 2, PlayerScore = 14, OpponentGoals = 0, Overtime = false,
                    MomentResults = new Dictionary<MatchFlowData.Moment, int> { { MatchFlowData.Moment.Pass, 7 }, { MatchFlowData.Moment.Catch, 7 }, { MatchFlowData.Moment.Tackle, 0 } } },
                WinStreak = 3, EventBonus = 1f, EnergyOverChargeMultiplier = 1f };
            // win 10 + goals 2 + shutout 3 + two scoring moments 2 + streak of three (2 + 1) 3
            Assert.Equal(20, standard.GetTotalPoints(won));
            won.EventBonus = 1.5f;
            won.EnergyOverChargeMultiplier = 2f;
            // The 20 base points are multiplied by both factors: 20 × 1.5 × 2 = 60.
            Assert.Equal(60, standard.GetTotalPoints(won));
        }
    }
}
