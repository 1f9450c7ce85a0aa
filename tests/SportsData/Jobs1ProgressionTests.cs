/*
 * Drives the card upgrade transforms. Fuse turns fodder players and boosts into xp and charges
 * Standard, Evolve merges a duplicate card and raises the level cap, SwapPlayers trades cards
 * between lineup and inventory, and SellCards credits their resale. Helpers create cards through
 * debug transforms and find lineup players by slot. Failing cases compare the Docs snapshot before
 * and after, showing a refused transform leaves the documents unchanged; Standard starts at 1000
 * in each fresh fixture.
 */
using System.Collections.Generic;
using System.Linq;
using SportsData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Training (Fuse), evolving, swapping and selling cards, as the upgrade screens run them.
    /// Bronze players start at level 0 and grow over 5 levels, 3 more when evolved.
    /// </summary>
    public class Jobs1ProgressionTests
    {
        private static List<PlayerData> NewCards(SportsDataFixture f, params string[] templateIds)
        {
            return f.Do(TransformApi.__DebugCreatePlayersList, new TransformApi.__DebugDebugCreatePlayersParams { _templateIDs = templateIds.ToList() });
        }

        private static string NewBoost(SportsDataFixture f, string id)
        {
            f.Do(TransformApi.__DebugAddBoostCard, new TransformApi.__DebugAddBoostCardParams { Id = id });
            // The new boost is appended to the end of the boost list, so the last entry is its id.
            return f.Proxy.userTeam.inventory.boosts.Last();
        }

        private static PlayerData LineupPlayer(SportsDataFixture f, TeamSlotType slot)
        {
            // The lineup list is ordered by slot, so the enum value is the index: QB at 0 and RB
            // at 1.
            return f.Proxy.players[f.Proxy.userTeam.lineup.players[(int)slot]];
        }

        [Fact]
        public void FuseTurnsFodderIntoXpRemovesItChargesAndReportsTheDeltas()
        {
            var f = new SportsDataFixture();
            PlayerData qb = LineupPlayer(f, TeamSlotType.QB);
            List<string> fodder = NewCards(f, "bronze_rb_1", "bronze_wr_1").Select(p => p._id).ToList();
            string boost = NewBoost(f, "boost_bronze");
            var fuse = new TransformApi.FuseParams { basePlayerID = qb._id, fodderPlayerIDs = fodder, fodderBoostIDs = new List<string> { boost } };

            PlayerLevelsData levels = f.Params.tuning.playerlevels;
            PlayerCardGenData bronze = f.Params.tuning.cardpacks.Cards.Player[ItemRank.Bronze];
            // Skill per level is the card's total potential growth spread evenly over the bronze
            // rank's potential levels; for example, growth of 10 over 5 levels adds 2 per level.
            double skillPerLevel = qb.growthData.totalPotentialSkillGrowth / bronze.TotalPotentialLevels;
            double skillBefore = qb.GetRawSkillValue();
            PlayerData preview;
            // The preview fills a separate PlayerData with the xp the fuse would add, while the
            // real QB stays at 0 xp.
            Fusion.PreviewXPAddition(levels, bronze, f.Proxy, qb, fodder, fuse.fodderBoostIDs, out preview);
            Assert.Equal(150, preview.xp);
            Assert.Equal(0, qb.xp);

            PlayerProgressionResults result = f.Do(TransformApi.Fuse, fuse);
            Assert.True(result.success);
            // 25 xp for each level-0 bronze player, 100 for the bronze boost.
            Assert.Equal(25, result.itemXP[fodder[0]]);
            Assert.Equal(100, result.itemXP[boost]);
            Assert.Equal(150, result.xpDelta);
            // 150 xp from level 0 is enough for exactly one level.
            Assert.Equal(1, result.levelDelta);
            Assert.Equal(skillPerLevel, result.skillDelta, 6);
            Assert.Equal(skillBefore + skillPerLevel, qb.GetRawSkillValue(), 6);
            Assert.Equal(1, qb.GetLevel(levels));
            // 10 + 10 for the players, 20 for the boost.
            Assert.Equal(960, f.Balance(CurrencyType.Standard));
            Assert.DoesNotContain(fodder[0], f.Proxy.userTeam.inventory.players);
            // The fodder is removed from the player store as well as the inventory, so looking it
            // up returns null.
            Assert.Null(f.Proxy.players[fodder[1]]);
            Assert.Empty(f.Proxy.userTeam.inventory.boosts);
        }

        [Fact]
        public void FuseWithTooLittleCurrencyFailsAndKeepsTheFodder()
        {
            var f = new SportsDataFixture();
            // Leaves 5 Standard, below the 10 that one bronze fodder player costs.
            f.Do(TransformApi.__DebugAddToCurrency, new TransformApi.__DebugCurrencyParams { StandardAmt = -995 });
            PlayerData qb = LineupPlayer(f, TeamSlotType.QB);
            var fuse = new TransformApi.FuseParams { basePlayerID = qb._id, fodderPlayerIDs = NewCards(f, "bronze_rb_1").Select(p => p._id).ToList() };
            string before = Jobs1StoreTests.Docs(f);
            // Without the funds, Fuse reports failure in its result rather than throwing, and no
            // document changes.
            Assert.False(f.Do(TransformApi.Fuse, fuse).success);
            Assert.Equal(before, Jobs1StoreTests.Docs(f));
        }

        [Fact]
        public void EvolveMergesTwoCopiesAndTheEvolvedPlayerLevelsPastTheNormalCap()
        {
            var f = new SportsDataFixture();
            PlayerData lineupQb = LineupPlayer(f, TeamSlotType.QB);
            List<PlayerData> cards = NewCards(f, lineupQb.templateId, lineupQb.templateId, "bronze_rb_1");
            List<string> lineup = f.Proxy.userTeam.lineup.players;
            // Evolving needs a second card of the same template: a different template, the same
            // card twice and the lineup RB are all refused.
            Assert.False(Evolution.CanEvolvePlayer(cards[0], cards[2], lineup));
            Assert.False(Evolution.CanEvolvePlayer(cards[0], cards[0], lineup));
            Assert.False(Evolution.CanEvolvePlayer(lineupQb, LineupPlayer(f, TeamSlotType.RB), lineup));
            Assert.True(Evolution.CanEvolvePlayer(lineupQb, cards[0], lineup));

            Assert.True(f.Do(TransformApi.Evolve, new TransformApi.EvoParams { basePlayerID = lineupQb._id, fodderPlayerID = cards[0]._id }));
            // Evolving costs 200 of the 1000 Standard.
            Assert.Equal(800, f.Balance(CurrencyType.Standard));
            Assert.Null(f.Proxy.players[cards[0]._id]);
            Assert.True(lineupQb.evolutionState >= EvolutionState.Evolved);
            Assert.NotNull(lineupQb.evolutionSnapshot);
            // An evolved player cannot evolve again even with another copy, and the transform
            // throws when asked to.
            Assert.False(Evolution.CanEvolvePlayer(lineupQb, cards[1], lineup));
            Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.Evolve, new TransformApi.EvoParams { basePlayerID = lineupQb._id, fodderPlayerID = cards[1]._id }));

            // Evolved bronze: 5 levels plus 3; five gold boosts (2500 xp) reach the cap of 8.
            var boosts = Enumerable.Range(0, 5).Select(i => NewBoost(f, "boost_gold")).ToList();
            // Fuse takes boosts alone here, with no fodder players.
            f.Do(TransformApi.Fuse, new TransformApi.FuseParams { basePlayerID = lineupQb._id, fodderBoostIDs = boosts });
            Assert.Equal(8, lineupQb.GetLevel(f.Params.tuning.playerlevels));
        }

        [Fact]
        public void SwapPlayersSwapsOnlyALineupPlayerWithAnInventoryPlayerOfTheSameRole()
        {
            var f = new SportsDataFixture();
            PlayerData rb = LineupPlayer(f, TeamSlotType.RB);
            List<PlayerData> cards = NewCards(f, "silver_rb_1", "silver_qb_1");
            f.Do(TransformApi.SwapPlayers, new TransformApi.SwapRequest(rb, cards[0]));
            Assert.Equal(cards[0]._id, f.Proxy.userTeam.lineup.players[(int)TeamSlotType.RB]);
            Assert.Equal(TeamSlotType.RB, cards[0].teamSlot);
            // The replaced player loses its slot and goes back to the inventory.
            Assert.Equal(TeamSlotType.None, rb.teamSlot);
            Assert.Contains(rb._id, f.Proxy.userTeam.inventory.players);

            string before = Jobs1StoreTests.Docs(f);
            // cards[0] is now the lineup RB and the inventory card is a QB, so the roles differ
            // and the swap throws.
            Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.SwapPlayers, new TransformApi.SwapRequest(cards[0], cards[1])));
            // rb is back in the inventory, so neither card is in the lineup.
            Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.SwapPlayers, new TransformApi.SwapRequest(rb, cards[1])));
            Assert.Equal(before, Jobs1StoreTests.Docs(f));
        }

        [Fact]
        public void SellCardsCreditsTheResalePriceAndRemovesTheCards()
        {
            var f = new SportsDataFixture();
            string player = NewCards(f, "silver_rb_1")[0]._id;
            string boost = NewBoost(f, "boost_bronze");
            var sell = new SortedDictionary<string, InventoryItemType> { { player, InventoryItemType.Player }, { boost, InventoryItemType.Boost } };
            Assert.True(f.Do(TransformApi.SellCards, new TransformApi.SellCardParams { cardsToSellDict = sell }));
            // The silver player and the bronze boost together bring 15 Standard on top of the
            // starting 1000.
            Assert.Equal(1015, f.Balance(CurrencyType.Standard));
            Assert.Empty(f.Proxy.userTeam.inventory.players);
            Assert.Empty(f.Proxy.userTeam.inventory.boosts);
        }
    }
}
