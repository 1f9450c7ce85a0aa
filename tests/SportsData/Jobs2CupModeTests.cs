/*
 * Drives cup mode end to end through transforms. CreateCupMode builds a league or knockout cup,
 * and PlayNextCupMatch plays each fixture with the same calls the cup screens make. The tests
 * check records, replayed tables, reward claims, restarts, and the round-robin and knockout
 * pairings. The constructor clears CupModeSim's process-wide opponent cache so each test starts
 * fresh. The league test also passes the finished transaction to an in-process SkyServer, checking
 * that it validates and that the client's table is unchanged afterwards.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sky.Server;
using SportsData;
using Xunit;

namespace Tests
{
    public class Jobs2CupModeTests
    {
        public Jobs2CupModeTests()
        {
            // The opponents' states are cached per cup key for the process (one player a
            // process); each test is a new player.
            CupModeSim.ClearOpponentGameStateData();
        }

        private static CupModeState Cup(SportsDataFixture f)
        {
            // Returns the live document, so a reference held by a test reflects the records
            // written by later matches.
            return f.Proxy.GetDocument<CupModeState>();
        }

        /// <summary>
        /// The next cup match as the cup screens start it: the table is brought up to date, the
        /// cup's next opponent becomes the opponent state, and the match is played with every
        /// moment failed, or every moment passed as __DebugPlayMatchWithResult forces a win.
        /// </summary>
        private static TransformApi.WriteMatchResultsOutParams PlayNextCupMatch(SportsDataFixture f, bool win = false)
        {
            CupModeSim.UpdateCupMode(f.Params.tuning, f.Proxy);
            GameStateData opponent;
            string opponentId;
            TeamData opponentTeam;
            CupModeTeam cupTeam;
            Cup(f).GetNextOpponent(out opponent, out opponentId, out opponentTeam, out cupTeam);
            // The opponent state must be set before CreateMatchInput, which takes the cup
            // opponent's id and its cup team's difficulty.
            f.Do(TransformApi.SetOpponentTeamState, new TransformApi.SetOpponentTeamStateParams(TeamTemplate.FromGameState(opponent), null));
            Assert.True(f.Do(TransformApi.CreateMatchInput, new TransformApi.CreateMatchInputParams() {
                matchID = "cup", gameType = GameType.CUP_MODE, difficulty = cupTeam.difficulty, cupModeId = opponentId }));
            var update = new TransformApi.MatchInputUpdateParams();
            var user = f.Proxy.players[f.Proxy.userTeam.lineup.players];
            // The opponent's lineup is read through a separate proxy over the opponent's own game
            // state.
            var opp = new GameStateProxy(opponent).players[opponentTeam.lineup.players];
            for (int i = 0; i < 7; i++)
            {
                // Moment i pairs lineup player i from each side, giving seven moments for the
                // seven slots.
                update.AddMomentData((MatchFlowData.Moment)i, user[i], opp[i]);
            }
            f.Do(TransformApi.UpdateMatchInputData, update);
            for (int i = 0; i < 7; i++)
            {
                if (win)
                {
                    // A win is forced by appending passed moments straight to MatchResultData,
                    // with no transform involved.
                    f.State.GetDocument<MatchResultData>(f.Params).MomentState.Add(true);
                }
                else
                {
                    f.Do(TransformApi.MomentFailed);
                }
            }
            // WriteMatchResults scores the match from the recorded moments and applies the cup's
            // records and rewards.
            return f.Do(TransformApi.WriteMatchResults, new TransformApi.WriteMatchResultsParams());
        }

        [Fact]
        public void ALeagueCupIsPlayedThroughAndItsTableReplayed()
        {
            var f = new SportsDataFixture();
            Assert.True(f.Do(TransformApi.CreateCupMode, new TransformApi.CreateCupModeParams() { CupKey = "cup_league", MatchSimRandomSeed = 5 }).success);
            CupModeState cup = Cup(f);
            Assert.Equal(new[] { "North Club", "South Club", "East Club" }, cup.Opponents.Select(o => o.name));
            Assert.Equal(3, cup.GetTotalGameCount());

            for (int round = 0; round < 3; round++)
            {
                var result = PlayNextCupMatch(f);
                // Every failed match is a loss, and since the user meets each opponent once, that
                // opponent's record shows one win.
                Assert.Equal(MatchResult.Loss, result.ScoreResults.MatchResult);
                Assert.Equal(1, result.OpponentRecord.Wins);
            }
            Assert.Equal(3, cup.UserRecord.Losses);
            Assert.True(cup.GetIsCupComplete("cup_league"));

            // Every team played three games; the replay of the other fixtures is the same each time.
            SimUtil.SimState table = CupModeSim.UpdateCupMode(f.Params.tuning, f.Proxy);
            // The table holds the user plus the three opponents.
            Assert.Equal(4, table.sortedTable.Count);
            Assert.All(table.sortedTable, e => Assert.Equal(3, e.record.GamesPlayed));
            var again = CupModeSim.UpdateCupMode(f.Params.tuning, f.Proxy);
            Assert.Equal(table.sortedTable.Select(e => e.record.ToString()), again.sortedTable.Select(e => e.record.ToString()));
            // After three losses the user ranks last, fourth of four.
            Assert.Equal(4, table.GetRank(table.userEntry));

            int premium = f.Balance(CurrencyType.Premium);
            var claim = f.Manager.DoTransformWithResult(TransformApi.TryClaimCupModeRewards);
            Assert.Equal(4, claim.finalRank);
            Assert.Empty(claim.rewards);
            // Fourth place pays nothing, so the Premium balance is unchanged.
            Assert.Equal(premium, f.Balance(CurrencyType.Premium));

            // The server stand-in in this process judges the honest cup and claim as a server of its
            // own would, and leaves the client's opponents as they were.
            var server = new SkyServer(GameHost.TuningFolder());
            server.Start();
            // Send serialises the fixture's transaction into the JSON the server validates.
            JObject verdict = server.ValidateTransaction(JObject.Parse(Jobs2TransactionTests.Send(f)));
            server.Stop();
            Assert.True((bool?)verdict["valid"] ?? false, verdict.ToString());
            Assert.Equal(table.sortedTable.Select(e => e.record.ToString()), CupModeSim.UpdateCupMode(f.Params.tuning, f.Proxy).sortedTable.Select(e => e.record.ToString()));

            Assert.True(f.Do(TransformApi.EndCupMode, new TransformApi.EndCupModeParams() { CupKey = "cup_league" }).Success);
            Assert.False(Cup(f).GetIsCurrentCupActive());
            // Once the cup has ended, a reward claim is refused with an exception.
            Assert.Throws<InvalidTransformationException>(() => f.Manager.DoTransformWithResult(TransformApi.TryClaimCupModeRewards));
        }

        [Fact]
        public void AKnockoutLossKnocksTheUserBackAndAWonCupPaysOnce()
        {
            var f = new SportsDataFixture();
            f.Do(TransformApi.CreateCupMode, new TransformApi.CreateCupModeParams() { CupKey = "cup_knockout", MatchSimRandomSeed = 5 });
            CupModeState cup = Cup(f);

            int standard = f.Balance(CurrencyType.Standard);
            var first = PlayNextCupMatch(f, true);
            Assert.Equal("Round one won", first.CupMatchRewards.Title);
            // The round-one reward adds at least 100 Standard.
            Assert.True(f.Balance(CurrencyType.Standard) >= standard + 100);
            PlayNextCupMatch(f, true);
            Assert.Equal(2, cup.UserRecord.Wins);

            // Losing to the final club (knock-back 1) sends the user back a round; the cup goes on.
            var lost = PlayNextCupMatch(f);
            Assert.Null(lost.CupMatchRewards);
            // The loss takes one win off the record, from 2 to 1, and the cup stays open.
            Assert.Equal(1, cup.UserRecord.Wins);
            Assert.False(cup.GetIsCupComplete("cup_knockout"));

            PlayNextCupMatch(f, true);
            PlayNextCupMatch(f, true);
            Assert.True(cup.GetIsCupComplete("cup_knockout"));
            int premium = f.Balance(CurrencyType.Premium);
            var claim = f.Manager.DoTransformWithResult(TransformApi.TryClaimCupModeRewards);
            Assert.True(claim.firstWin);
            // A first cup win pays 100 Premium. A repeat claim reports firstWin false and pays
            // nothing more.
            Assert.Equal(premium + 100, f.Balance(CurrencyType.Premium));
            Assert.Contains("cup_knockout", cup.WonCups);
            Assert.False(f.Manager.DoTransformWithResult(TransformApi.TryClaimCupModeRewards).firstWin);
            Assert.Equal(premium + 100, f.Balance(CurrencyType.Premium));
        }

        [Fact]
        public void RestartingAnActiveCupChargesItsCostAndIsRefusedWhenShort()
        {
            var f = new SportsDataFixture();
            f.Do(TransformApi.CreateCupMode, new TransformApi.CreateCupModeParams() { CupKey = "cup_league", MatchSimRandomSeed = 5 });
            PlayNextCupMatch(f);
            int standard = f.Balance(CurrencyType.Standard);

            var restart = new TransformApi.RestartCupModeParams() { CupKey = "cup_league" };
            Assert.Equal(TransformApi.RestartCupModeResultType.Success, f.Do(TransformApi.RestartCupMode, restart).Result);
            // The restart costs 100 Standard, resets the user's record to zero games and keeps the
            // three opponents.
            Assert.Equal(standard - 100, f.Balance(CurrencyType.Standard));
            Assert.Equal(0, Cup(f).UserRecord.GamesPlayed);
            Assert.Equal(3, Cup(f).Opponents.Count);

            // A negative debug amount equal to the balance brings Standard to zero, so the restart
            // cost can't be met.
            f.Do(TransformApi.__DebugAddToCurrency, new TransformApi.__DebugCurrencyParams() { StandardAmt = -f.Balance(CurrencyType.Standard) });
            Assert.Equal(TransformApi.RestartCupModeResultType.InsufficientFunds, f.Do(TransformApi.RestartCupMode, restart).Result);
        }

        [Fact]
        public void ARoundRobinMeetsEveryPairOnceAndAKnockoutTakesTheOpponentsInTurn()
        {
            // Five named teams plus the user make six competitors. The user's team has an empty
            // name, so the label below maps it to "user".
            var teams = Enumerable.Range(0, 5).Select(i => new CupModeTeam() { name = "t" + i }).ToList();
            var league = new RoundRobinState(teams);
            // Each match label joins the two names in sorted order, so a pair gives the same label
            // whichever side it is on and duplicates show up in Distinct.
            var pairs = Enumerable.Range(0, 5).SelectMany(round => league.GetMatchups(round))
                .Select(m => string.Join("-", m.teams.Select(t => t.name == "" ? "user" : t.name).OrderBy(n => n))).ToList();
            // Six competitors: three matches a round over five rounds, each of the 15 pairs once.
            Assert.Equal(15, pairs.Count);
            Assert.Equal(15, pairs.Distinct().Count());
            // The user plays exactly one match in every round.
            Assert.All(Enumerable.Range(0, 5), round => Assert.Single(league.GetMatchups(round), m => m.ContainsUser()));

            var knockout = new KnockoutState(teams);
            // The knockout has one match per round, against the teams in list order.
            Assert.Equal(new[] { "t0", "t1", "t2" }, Enumerable.Range(0, 3).Select(round => Assert.Single(knockout.GetMatchups(round)).GetOpponent().name));
        }
    }
}
