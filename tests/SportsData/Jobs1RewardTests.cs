/*
 * Exercises reward granting through SportsDataFixture. Ladder rewards are granted by games-played
 * thresholds via LadderRewardState.RewardsByNumOfPlayedGames, which appends GeneralReward entries
 * to a caller-owned list and also credits the team's inventory, balances and energy.
 * RewardGenerator pools are drawn from with a fixed-seed hhRandom, so card, bonus and currency
 * budgets can be asserted exactly. GeneralReward.CreateFromLadderReward is checked for leaving its
 * source entry unchanged. CalculateCardDuplicates is checked for splitting a reward's cards into
 * specific, mystery and boost groups.
 */
using System.Collections.Generic;
using System.Linq;
using SportsData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rewards: ladder rewards by games played (as WriteMatchResults grants them), the post-match
    /// reward pools, and how a reward's cards are grouped for display.
    /// </summary>
    public class Jobs1RewardTests
    {
        [Fact]
        public void LadderRewardsForGamesPlayedAreGrantedOnceWithEveryKindOfReward()
        {
            var f = new SportsDataFixture();
            LadderRewardData ladder = f.Params.tuning.ladderrewards;
            // From 7 games played the next reward is 3 games away, which agrees with the games_10
            // entry being keyed at ten games on the next line.
            Assert.Equal(3, ladder.GetNumOfGamesUntilNextReward(7));
            Assert.Equal(new[] { "games_10" }, ladder.GetRewardForNumOfPlayedGames(10).Select(r => r.Id));

            var rewards = new List<GeneralReward>();
            // A count of 5 grants every threshold at or below it that has not been granted yet, in
            // ascending order. The list is only appended to, which is why it is cleared before it
            // is reused further down.
            LadderRewardState.RewardsByNumOfPlayedGames(f.State, f.Params, 5, rewards);
            Assert.Equal(new[] { "games_1", "games_2", "games_3", "games_5" }, rewards.Select(r => r.Id));
            TeamData team = f.Proxy.userTeam;
            IEnumerable<PlayerData> granted = rewards.SelectMany(r => r.PlayerCards);
            // Each granted card is already in the team inventory, so the call both builds the
            // rewards and applies them to the state.
            Assert.All(granted, p => Assert.Contains(p._id, team.inventory.players));
            // silver_wr_1 by id, a random silver, one from the Event1Boosted pool, the pack's players.
            Assert.Contains("silver_wr_1", granted.Select(p => p.templateId));
            // Indexes follow the ascending order asserted above: rewards[2] is games_3, whose card
            // is random but must be Silver, and rewards[3] is games_5.
            Assert.Equal(ItemRank.Silver, rewards[2].PlayerCards[0].rank);
            Assert.Contains(rewards[3].PlayerCards[0].templateId, f.Params.tuning.playerdb.GetPoolById("Event1Boosted"));
            Assert.Equal("pack_basic", rewards[3].CardPackType);
            // The expected count is the pack's boosts plus one boost granted outside the pack.
            Assert.Equal(1 + rewards[3].BoostCards.Count, team.inventory.boosts.Count);
            // A pack may carry no currency, so a null Currency counts as 0 and the expected
            // Standard balance is the fixed 1200 plus whatever the pack added.
            int packCurrency = rewards[3].Currency == null ? 0 : rewards[3].Currency[CurrencyType.Standard];
            Assert.Equal(1200 + packCurrency, f.Balance(CurrencyType.Standard));
            Assert.Equal(13, f.Proxy.user.energy.GetCurrentEnergyData(f.Params.tuning, f.Params.time).energyLevel);

            rewards.Clear();
            // Repeating the same count grants nothing, because the state passed in keeps track of
            // thresholds already paid.
            LadderRewardState.RewardsByNumOfPlayedGames(f.State, f.Params, 5, rewards);
            Assert.Empty(rewards);
            // Raising the count to 10 reaches only one new threshold. The balance and energy cap
            // checked next are cumulative over every call on this fixture.
            LadderRewardState.RewardsByNumOfPlayedGames(f.State, f.Params, 10, rewards);
            Assert.Equal("games_10", Assert.Single(rewards).Id);
            Assert.Equal(70, f.Balance(CurrencyType.Premium));
            Assert.Equal(12, f.Proxy.user.energy.GetEnergyMaxValue(f.Params.tuning));
        }

        [Fact]
        public void RewardPoolsShareOneCardBudgetAndDrawFromTheResultsTables()
        {
            // Seed 3 fixes every draw, so the rank, amount and null results below come out the
            // same on every run.
            var r = new dortelor.tech.hhRandom(3);
            RewardGeneratorTuningData tuning = SportsDataFixture.Tuning.rewardgenerator;
            // The difficulty name is first mapped to a reward class, and the class then selects
            // the generator.
            RewardGeneratorData generator = tuning.GetRewardGeneratorForDifficulty(tuning.GetRewardClassForDifficulty("Pro"));
            PlayerDBData playerdb = SportsDataFixture.Tuning.playerdb;
            var apiParams = new ApiParams { tuning = SportsDataFixture.Tuning, r = r, consumeIds = false };

            RewardPool win = RewardGenerator.CreatePool(r, generator, playerdb, MatchResult.Win);
            // A win pool from this generator starts with 2 cards, 1 bonus card and 1 bonus
            // currency.
            Assert.Equal(2, win.CardsLeft);
            Assert.Equal(1, win.BonusCardsLeft);
            Assert.Equal(1, win.BonusCurrency);
            Assert.Contains(RewardGenerator.AwardPlayerCardFromPool(r, win, playerdb).rank, new[] { ItemRank.Bronze, ItemRank.Silver });
            // Boost draws share the card budget with player draws. One player plus one boost uses
            // both cards, so the next player draw returns null.
            Assert.NotNull(RewardGenerator.AwardBoostCardFromPool(apiParams, r, win, SportsDataFixture.Tuning.boostdb));
            Assert.Null(RewardGenerator.AwardPlayerCardFromPool(r, win, playerdb));
            // Bonus cards have their own budget of one. The first bonus draw is Silver and the
            // second returns null.
            Assert.Equal(ItemRank.Silver, RewardGenerator.AwardBonusFromPool(r, win, playerdb).rank);
            Assert.Null(RewardGenerator.AwardBonusFromPool(r, win, playerdb));
            // Standard currency for a win is drawn from two possible values, while the Premium
            // amounts here are fixed at 2 and 3.
            Assert.Contains(RewardGenerator.AwardRandomCurrency(r, generator, MatchResult.Win, CurrencyType.Standard), new[] { 100, 150 });
            Assert.Equal(2, RewardGenerator.AwardRandomCurrency(r, generator, MatchResult.Win, CurrencyType.Premium));
            Assert.Equal(3, RewardGenerator.AwardRandomBonusCurrency(r, generator, MatchResult.Win, CurrencyType.Premium));

            RewardPool loss = RewardGenerator.CreatePool(r, generator, playerdb, MatchResult.Loss);
            // A loss pool is smaller: one card and no bonus cards.
            Assert.Equal(1, loss.CardsLeft);
            Assert.Equal(0, loss.BonusCardsLeft);
        }

        [Fact]
        public void RewardsCreatedTwiceFromOneLadderEntryGiveTheSameEnergy()
        {
            var f = new SportsDataFixture();
            var entry = new LadderReward
            {
                Energy = new Dictionary<EnergyType, int> { { EnergyType.GameEnergy, 2 } },
                EnergyWeightedAmounts = new Dictionary<EnergyType, SortedDictionary<string, int>> { { EnergyType.GameEnergy, new SortedDictionary<string, int> { { "3", 1 } } } }
            };
            // The base GameEnergy of 2 plus the single weighted amount of 3 gives 5. A second
            // creation also gives 5, and the entry still holds 2, so creating a reward does not
            // add into the entry and repeated creation doesn't compound.
            Assert.Equal(5, GeneralReward.CreateFromLadderReward(f.Params, f.State, entry).Energy[EnergyType.GameEnergy]);
            Assert.Equal(5, GeneralReward.CreateFromLadderReward(f.Params, f.State, entry).Energy[EnergyType.GameEnergy]);
            Assert.Equal(2, entry.Energy[EnergyType.GameEnergy]);
        }

        [Fact]
        public void CalculateCardDuplicatesGroupsSpecificMysteryAndBoostCards()
        {
            var f = new SportsDataFixture();
            // games_2 grants a card by id and games_3 grants a random card, as the ladder test
            // above shows.
            LadderRewardRule byId = f.Params.tuning.ladderrewards.ByNumOfPlayedGames["games_2"];
            LadderRewardRule random = f.Params.tuning.ladderrewards.ByNumOfPlayedGames["games_3"];
            GeneralReward reward = GeneralReward.CreateFromLadderReward(f.Params, f.State, byId.Rewards);
            GeneralReward randomReward = GeneralReward.CreateFromLadderReward(f.Params, f.State, random.Rewards);
            // The random card is appended together with a true flag in PlayerDataRandomState,
            // keeping that list parallel to PlayerCards. That flag puts the card in the mystery
            // group.
            reward.PlayerCards.Add(randomReward.PlayerCards[0]);
            reward.LadderData.PlayerDataRandomState.Add(true);
            reward.TemplateCardIDs = new List<string> { "silver_wr_1", "gold_qb_1" };

            List<GeneralReward.DuplicateCardInfo> mystery, specific, boosts;
            reward.CalculateCardDuplicates(f.Params.tuning.playerdb, out mystery, out specific, out boosts, true);
            // The specific group comes back ordered by template id with counts merged. silver_wr_1
            // counts 2, since it appears both as the games_2 card and in TemplateCardIDs, while
            // gold_qb_1 counts 1.
            Assert.Equal(new[] { ("gold_qb_1", 1), ("silver_wr_1", 2) }, specific.Select(d => (((PlayerData)d.Item).templateId, d.Count)));
            Assert.Equal(ItemRank.Silver, ((PlayerData)Assert.Single(mystery).Item).rank);
            Assert.Equal("boost_silver", ((BoostData)Assert.Single(boosts).Item).TemplateId);
        }
    }
}
