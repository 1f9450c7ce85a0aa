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
            p.r = new hhRandom(seed);
            GameStateData opponent = GameStateData.CreateEmpty();
            TeamInfo.CreateOpponentTeam(p, opponent, f.Proxy, SportsDataFixture.Tuning.opponentdifficulty.Tunables.Difficulty.get(difficulty));
            return opponent;
        }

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
            f.Do(TransformApi.SetOpponentTeamState, new TransformApi.SetOpponentTeamStateParams(TeamTemplate.FromGameState(opponent), null));
            bool started = f.Do(TransformApi.CreateMatchInput, new TransformApi.CreateMatchInputParams() {
                matchID = "m1", gameType = gameType, difficulty = difficulty, tournamentId = tournamentId });
            if (!started)
            {
                return false;
            }
            var update = new TransformApi.MatchInputUpdateParams();
            var user = f.Proxy.players[f.Proxy.userTeam.lineup.players];
            var oppProxy = new GameStateProxy(opponent);
            var opp = oppProxy.players[oppProxy.userTeam.lineup.players];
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
            Assert.Equal(energy - 1, GameEnergy(f));

            for (int i = 0; i < 6; i++)
            {
                f.Do(TransformApi.TargetSelected, new TransformApi.TargetSelectedParams() { TargetType = TargetTypes.SUCCESS });
            }
            f.Do(TransformApi.MomentFailed);
            var rolled = f.State.GetDocument<MatchResultData>(f.Params).MomentState;
            Assert.Equal(7, rolled.Count);
            Assert.False(rolled[6]);

            var result = f.Do(TransformApi.WriteMatchResults, new TransformApi.WriteMatchResultsParams());
            ScoreResults expected = InteractivityUtils.GetScoreResults(f.Params.tuning.matchflow, f.State.GetDocument<MatchResultData>(f.Params));
            Assert.Equal(expected.MatchResult, result.ScoreResults.MatchResult);
            TeamData team = f.Proxy.userTeam;
            Assert.Equal(1, team.record.GamesPlayed);
            Assert.Equal(1, team.record[result.ScoreResults.MatchResult]);
            Assert.Equal(result.ScoreResults.PlayerGoals, team.record.GoalsScored);
            Assert.NotNull(result.PostMatchRewards);
            Assert.Null(f.State.GetDocument<MatchInputData>(f.Params));
        }
    }
}
