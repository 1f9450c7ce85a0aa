/*
 * Tests the match flow through TransformApi calls on a SportsDataFixture: creating the match
 * input, charging energy, recording moment outcomes, writing results, cancelling, and tournament
 * boosts. Each match test calls StartMatch before any moment or result transform. StartMatch sets
 * the opponent state, creates the match input and fills seven moments that pair the user's lineup
 * with the opponent's by slot index. Opponent builds an opponent from a fixed seed, and
 * Jobs2OpponentTests also uses it. Scoring and target probability are checked directly against
 * InteractivityUtils with the fixture's tuning, with no match in progress.
 */
using System;
using System.Linq;
using dortelor.tech;
using SportsData;
using Xunit;

namespace Tests
{
    public class Jobs2MatchTests
    {
        /// <summary>
        /// An opponent as MatchFlowBehaviour.FindOpponents builds it: an empty state and an
        /// ApiParams that does not consume ids.
        /// </summary>
        internal static GameStateData Opponent(SportsDataFixture f, string difficulty, int seed = 7)
        {
            ApiParams p = new ApiParams();
            p.tuning = SportsDataFixture.Tuning;
            p.consumeIds = false;
            // The fixed seed, 7 by default, makes the opponent reproducible: Jobs2OpponentTests
            // checks that two calls with the same seed give the same lineup templates.
            p.r = new hhRandom(seed);
            GameStateData opponent = GameStateData.CreateEmpty();
            // The difficulty name is looked up in the tuned opponent difficulty table; the
            // opponent tests show that passing null here instead builds a parity team.
            TeamInfo.CreateOpponentTeam(p, opponent, f.Proxy, SportsDataFixture.Tuning.opponentdifficulty.Tunables.Difficulty.get(difficulty));
            return opponent;
        }

        /// <summary>
        /// Reads the energy level at the fixture's current time with its tuning; tests read it
        /// before and after a transform to see what that transform charged.
        /// </summary>
        internal static int GameEnergy(SportsDataFixture f)
        {
            return f.Proxy.user.GetEnergyByType(EnergyType.GameEnergy).GetCurrentEnergyData(f.Params.tuning, (long)f.Params.time).energyLevel;
        }

        /// <summary>
        /// Sets the opponent, starts a match of gameType and fills its moments slot against slot.
        /// </summary>
        internal static bool StartMatch(SportsDataFixture f, GameType gameType, string difficulty, string tournamentId = null)
        {
            GameStateData opponent = Opponent(f, difficulty);
            // The opponent is set first, converted from its standalone state to a TeamTemplate,
            // ahead of creating the match input.
            f.Do(TransformApi.SetOpponentTeamState, new TransformApi.SetOpponentTeamStateParams(TeamTemplate.FromGameState(opponent), null));
            bool started = f.Do(TransformApi.CreateMatchInput, new TransformApi.CreateMatchInputParams() {
                matchID = "m1", gameType = gameType, difficulty = difficulty, tournamentId = tournamentId });
            // When CreateMatchInput refuses, for example for lack of energy or an entry fee, no
            // moments are filled and the caller gets false.
            if (!started)
            {
                return false;
            }
            var update = new TransformApi.MatchInputUpdateParams();
            // Indexing players with the lineup's player list gives the lineup players in slot
            // order, so slot i of the user meets slot i of the opponent.
            var user = f.Proxy.players[f.Proxy.userTeam.lineup.players];
            var oppProxy = new GameStateProxy(opponent);
            var opp = oppProxy.players[oppProxy.userTeam.lineup.players];
            // Moment values 0 to 6 are paired with lineup slots 0 to 6; one update carries all
            // seven moments.
            for (int i = 0; i < 7; i++)
            {
                update.AddMomentData((MatchFlowData.Moment)i, user[i], opp[i]);
            }
            f.Do(TransformApi.UpdateMatchInputData, update);
            return true;
        }

        [Fact]
        public void QuickMatchChargesEnergyRollsMomentsAndWritesTheResult()
        {
            var f = new SportsDataFixture();
            int energy = GameEnergy(f);
            Assert.True(StartMatch(f, GameType.QUICK_MATCH, "Amateur"));
            // Starting a quick match costs exactly one game energy.
            Assert.Equal(energy - 1, GameEnergy(f));

            // Six successes followed by one failure record seven moment outcomes in order, and
            // only the last one is false.
            for (int i = 0; i < 6; i++)
            {
                f.Do(TransformApi.TargetSelected, new TransformApi.TargetSelectedParams() { TargetType = TargetTypes.SUCCESS });
            }
            f.Do(TransformApi.MomentFailed);
            var rolled = f.State.GetDocument<MatchResultData>(f.Params).MomentState;
            Assert.Equal(7, rolled.Count);
            Assert.False(rolled[6]);

            // The written result must equal a score computed afresh from the same MatchResultData,
            // so the transform scores the recorded moments.
            var result = f.Do(TransformApi.WriteMatchResults, new TransformApi.WriteMatchResultsParams());
            ScoreResults expected = InteractivityUtils.GetScoreResults(f.Params.tuning.matchflow, f.State.GetDocument<MatchResultData>(f.Params));
            Assert.Equal(expected.MatchResult, result.ScoreResults.MatchResult);
            TeamData team = f.Proxy.userTeam;
            // A first match on a fresh fixture counts once under its result in both the full and
            // recent records, and the goals scored equal the match's player goals.
            Assert.Equal(1, team.record.GamesPlayed);
            Assert.Equal(1, team.record[result.ScoreResults.MatchResult]);
            Assert.Equal(result.ScoreResults.PlayerGoals, team.record.GoalsScored);
            Assert.Equal(1, team.recentRecord[result.ScoreResults.MatchResult]);
            Assert.Equal(1, f.Proxy.GetDocument<AchievementStatTracker>().GetValue(AchievementStat.GP, "Record", "QUICK_MATCH", "Amateur"));
            // The first match played earns the first ladder reward, and a post-match reward.
            Assert.Equal("1 match played", Assert.Single(result.LadderRewards).Title);
            Assert.NotNull(result.PostMatchRewards);
            // Writing results removes the match input document.
            Assert.Null(f.State.GetDocument<MatchInputData>(f.Params));
        }

        [Fact]
        public void CreateMatchInputRefusesWithoutEnergyAndCancelMatchDropsTheMatch()
        {
            var f = new SportsDataFixture();
            var quick = new TransformApi.CreateMatchInputParams() { matchID = "m", gameType = GameType.QUICK_MATCH, difficulty = "Amateur" };
            // With energy cleared, CreateMatchInput returns false and creates no match input; it
            // does not throw.
            f.Do(TransformApi.__DebugClearEnergy);
            Assert.False(f.Do(TransformApi.CreateMatchInput, quick));
            Assert.Null(f.State.GetDocument<MatchInputData>(f.Params));

            f.Do(TransformApi.LevelRefillEnergy);
            Assert.True(f.Do(TransformApi.CreateMatchInput, quick));
            // Cancelling removes both the input and the result documents, and writing results
            // afterwards throws a plain Exception.
            f.Do(TransformApi.CancelMatch);
            Assert.Null(f.State.GetDocument<MatchInputData>(f.Params));
            Assert.Null(f.State.GetDocument<MatchResultData>(f.Params));
            Assert.Throws<Exception>(() => f.Do(TransformApi.WriteMatchResults, new TransformApi.WriteMatchResultsParams()));

            // A trophy match short of its entry fee is refused without charging anything.
            f.Do(TransformApi.__DebugAddToCurrency, new TransformApi.__DebugCurrencyParams() { StandardAmt = 10 - f.Balance(CurrencyType.Standard) });
            // Standard currency was brought to exactly 10 by adding the difference. The refusal
            // returns false and changes neither energy nor currency, while the cup case below
            // throws instead of returning false.
            int energy = GameEnergy(f);
            Assert.False(f.Do(TransformApi.CreateMatchInput, new TransformApi.CreateMatchInputParams() { matchID = "m", gameType = GameType.DAILY_TROPHY, difficulty = "Amateur" }));
            Assert.Equal(energy, GameEnergy(f));
            Assert.Equal(10, f.Balance(CurrencyType.Standard));

            // A cup match needs an active cup.
            Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.CreateMatchInput,
                new TransformApi.CreateMatchInputParams() { matchID = "m", gameType = GameType.CUP_MODE, difficulty = "Amateur" }));
        }

        [Fact]
        public void ATournamentMatchCannotStartPastTheEndAndGrace()
        {
            var f = new SportsDataFixture();
            // Entering at the fixture start creates the tournament instance whose end time is read
            // back from TournamentStates.
            SportsDataFixture.At(SportsDataFixture.Start, () =>
                f.Do(TransformApi.EnterTournament, new TransformApi.EnterTournamentParams() { TournamentName = "daily_cup" }));
            DateTime end = f.Proxy.GetDocument<TournamentStates>()["daily_cup"].TournamentInstanceData.EndTime;
            var match = new TransformApi.CreateMatchInputParams() { matchID = "m", gameType = GameType.TOURNAMENT, difficulty = "Amateur", tournamentId = "daily_cup" };
            // A start eleven seconds past the end throws, but one five seconds past still starts,
            // so the grace lies between 5 and 11 seconds.
            SportsDataFixture.At(end.AddSeconds(11), () =>
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.CreateMatchInput, match)));
            SportsDataFixture.At(end.AddSeconds(5), () => Assert.True(f.Do(TransformApi.CreateMatchInput, match)));
        }

        [Fact]
        public void ScoreResultsCountPointsGoalsAndTheResultFromTheMoments()
        {
            MatchFlowData flow = SportsDataFixture.Tuning.matchflow;
            // Four moments are listed but only the recorded states are scored: three states score
            // the first three moments, and adding a fourth brings in the jump ball.
            var input = new MatchInputData();
            input.MomentData = new[] { MatchFlowData.Moment.FieldGoal, MatchFlowData.Moment.Tackle, MatchFlowData.Moment.Pass, MatchFlowData.Moment.JumpBall }
                .Select(m => new MatchInputData.MomentInputData() { Moment = m }).ToList();
            var played = new MatchResultData(input);
            played.MomentState.AddRange(new[] { true, false, false });

            ScoreResults score = InteractivityUtils.GetScoreResults(flow, played);
            // A field goal scores 3 without a goal; a missed tackle gives the opponent 7 and a goal;
            // a failed pass scores nothing.
            Assert.Equal(3, score.PlayerScore);
            Assert.Equal(0, score.PlayerGoals);
            Assert.Equal(7, score.OpponentScore);
            Assert.Equal(1, score.OpponentGoals);
            // With 3 points against 7, the match is a loss.
            Assert.Equal(MatchResult.Loss, score.MatchResult);
            Assert.False(score.Overtime);

            // A successful fourth moment, the jump ball, turns the loss into a win and sets
            // Overtime, which was false with three moments.
            played.MomentState.Add(true);
            score = InteractivityUtils.GetScoreResults(flow, played);
            Assert.Equal(MatchResult.Win, score.MatchResult);
            Assert.True(score.Overtime);

            // A match without moments is an aborted one: lost by the tuned abort score.
            ScoreResults aborted = InteractivityUtils.GetScoreResults(flow, new MatchResultData(input));
            // A result with no recorded states, built fresh from the same input, takes the abort
            // path rather than scoring the moments as failures.
            Assert.Equal(MatchResult.Loss, aborted.MatchResult);
            Assert.Equal(flow.AbortMatchOpponentScore, aborted.OpponentScore);
            Assert.Equal(flow.AbortMatchOpponentGoals, aborted.OpponentGoals);
        }

        [Fact]
        public void TargetProbabilityInterpolatesTheDeltaTierAndAddsTheBonuses()
        {
            // The empty list means no card properties add a bonus.
            InteractivityTunables t = SportsDataFixture.Tuning.interactivitytunables.Tunables;
            var none = new System.Collections.Generic.List<CardProperties>();
            // Higher tier [1, 2] maps to 55..65: 2 is its top, 65, plus 10 for a success target.
            Assert.Equal(75, InteractivityUtils.GetTargetProbability(t, TargetTypes.SUCCESS, 2, ItemRank.Bronze, none, null));
            // Lower tier [-2, -1] is measured from its top: -2 is all the way in, 45 toward 35 gives
            // 35, less 10 for a failure target, plus 2 for a max-level card.
            Assert.Equal(27, InteractivityUtils.GetTargetProbability(t, TargetTypes.FAILURE, -2, ItemRank.Bronze,
                new System.Collections.Generic.List<CardProperties> { CardProperties.MaxLevel }, null));
            // The tutorial override picks the tier and the point in it.
            var forced = new MatchInputData.MomentOverrideData() { DeltaTier = "Higher2", PercentIntoTier = 1f };
            // The override ignores the delta of -500 entirely; with PercentIntoTier 1f, the result
            // is the top of Higher2 for a neutral target.
            Assert.Equal(90, InteractivityUtils.GetTargetProbability(t, TargetTypes.NEUTRAL, -500, ItemRank.Bronze, none, forced));
            // Above the threshold the offset is added up to its cap.
            Assert.Equal(0.95f, InteractivityUtils.GetUsableProbability(t, 90f), 3);
            Assert.Equal(0.4f, InteractivityUtils.GetUsableProbability(t, 40f), 3);
        }

        [Fact]
        public void MatchFlowAddsTournamentBoostsToPoolPlayersAndEndRemovesThem()
        {
            var f = new SportsDataFixture();
            // The pool lists the template ids boosted for the event; the lineup must hold at least
            // one player from it and one outside it, or First throws.
            var pool = f.Params.tuning.playerdb.GetPoolById("Event1Boosted");
            var lineup = f.Proxy.players[f.Proxy.userTeam.lineup.players];
            PlayerData boosted = lineup.First(p => pool.Contains(p.templateId));
            PlayerData plain = lineup.First(p => !pool.Contains(p.templateId));
            int skill = boosted.GetSkillValue();

            // Starting a tournament match flow boosts pool players in place: the PlayerData
            // objects read earlier now report an event point boost of 1.5 and a skill about 10
            // percent over raw.
            f.Do(TransformApi.StartMatchFlow, new TransformApi.StartMatchFlowParams(GameType.TOURNAMENT, "daily_cup", SportsDataFixture.Start));
            float points;
            Assert.True(boosted.GetEventPointBoostValue(out points));
            Assert.Equal(1.5f, points);
            // The range allows up to one point above raw skill times 1.1.
            Assert.InRange(boosted.GetSkillValue(), boosted.GetRawSkillValue() * 1.1, boosted.GetRawSkillValue() * 1.1 + 1);
            Assert.False(plain.GetEventPointBoostValue(out points));
            // Each boosted lineup player adds its 0.5 to the team's event bonus.
            Assert.Equal(1f + 0.5f * lineup.Count(p => pool.Contains(p.templateId)), f.Proxy.userTeam.CalculateTeamEventBonus(lineup));

            // Ending the flow removes the boost and restores the skill value read before the match
            // flow began.
            f.Do(TransformApi.EndMatchFlow);
            Assert.False(boosted.GetEventPointBoostValue(out points));
            Assert.Equal(skill, boosted.GetSkillValue());
        }
    }
}
