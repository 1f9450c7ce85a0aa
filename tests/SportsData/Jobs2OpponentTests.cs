/*
 * Checks the opponent teams that TeamInfo.CreateOpponentTeam builds, and how a difficulty value
 * maps to a difficulty level. Opponents come from Jobs2MatchTests.Opponent with a named
 * difficulty, or are built here with a null difficulty to get a parity team. Each opponent is read
 * through a GameStateProxy over its own empty state.
 */
using System.Collections.Generic;
using System.Linq;
using SportsData;
using Xunit;

namespace Tests
{
    public class Jobs2OpponentTests
    {
        [Fact]
        public void AnOpponentByDifficultyTakesItsRanksAndLooksUnlikeTheUser()
        {
            var f = new SportsDataFixture();
            GameStateData pro = Jobs2MatchTests.Opponent(f, "Pro");
            var proxy = new GameStateProxy(pro);
            TeamData team = proxy.userTeam;
            var players = proxy.players[team.lineup.players];

            Assert.Equal(7, players.Count);
            // Pro gives every one of the seven players a Silver or Gold rank.
            Assert.All(players, p => Assert.Contains(p.rank, new[] { ItemRank.Silver, ItemRank.Gold }));
            Assert.NotEqual(f.Proxy.userTeam.textureId, team.textureId);
            Assert.NotEqual(f.Proxy.userTeam.paletteId, team.paletteId);
            // The opponent gets its own state id, distinct from the user's.
            Assert.NotEqual(f.State._id, pro._id);
            // A new opponent has played no games yet.
            Assert.Equal(0, team.record.GamesPlayed);
            Assert.Equal(0, team.record.Wins + team.record.Draws + team.record.Losses);
            // The same seed makes the same opponent.
            var again = new GameStateProxy(Jobs2MatchTests.Opponent(f, "Pro"));
            Assert.Equal(players.Select(p => p.templateId), again.players[again.userTeam.lineup.players].Select(p => p.templateId));
        }

        [Fact]
        public void TheParityTeamMirrorsTheUsersRanksAndLevels()
        {
            var f = new SportsDataFixture();
            var p = new ApiParams() { tuning = SportsDataFixture.Tuning, consumeIds = false, r = new dortelor.tech.hhRandom(3) };
            GameStateData parity = GameStateData.CreateEmpty();
            // With a null difficulty the team mirrors the user. Ranks and levels are compared
            // after sorting, so only the count of each value must agree, not the slots they sit
            // in.
            TeamInfo.CreateOpponentTeam(p, parity, f.Proxy, null);

            var proxy = new GameStateProxy(parity);
            var theirs = proxy.players[proxy.userTeam.lineup.players];
            var ours = f.Proxy.players[f.Proxy.userTeam.lineup.players];
            Assert.Equal(ours.Select(x => x.rank).OrderBy(r => r), theirs.Select(x => x.rank).OrderBy(r => r));
            Assert.Equal(ours.Select(x => x.GetLevel(p.tuning.playerlevels)).OrderBy(l => l), theirs.Select(x => x.GetLevel(p.tuning.playerlevels)).OrderBy(l => l));
        }

        [Fact]
        public void DifficultyBucketsStepDownFromVeryHard()
        {
            // Lower values give harder levels: -25 is VERY_HARD, 0 is MEDIUM, and 500 falls past
            // the last bucket into VERY_EASY.
            List<int> buckets = SportsDataFixture.Tuning.matchupinfotunables.LevelBucketsRange;
            Assert.Equal(DifficultyLevel.VERY_HARD, MatchupInfoTunables.GetLevelFromDifficultyBuckets(buckets, -25));
            Assert.Equal(DifficultyLevel.HARD, MatchupInfoTunables.GetLevelFromDifficultyBuckets(buckets, -15));
            Assert.Equal(DifficultyLevel.MEDIUM, MatchupInfoTunables.GetLevelFromDifficultyBuckets(buckets, 0));
            Assert.Equal(DifficultyLevel.MedEasy, MatchupInfoTunables.GetLevelFromDifficultyBuckets(buckets, 11));
            Assert.Equal(DifficultyLevel.VERY_EASY, MatchupInfoTunables.GetLevelFromDifficultyBuckets(buckets, 500));
        }
    }
}
