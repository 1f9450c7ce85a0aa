/*
 * Checks that achievements unlock as a side effect of transforms and pay their rewards through
 * ClaimPendingReward. It also checks that client stats add up under nested paths in
 * AchievementStatTracker, and that a complete card set yields its legend card through
 * ClaimCardCatalogReward. Each test builds a fresh SportsDataFixture, runs transforms with f.Do
 * and reads the resulting documents back from f.Proxy.
 */
using System.Collections.Generic;
using System.Linq;
using SportsData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Achievements unlocked by the stats the transforms count, their rewards, and the card
    /// catalog. A new team holds every card of set 1 but its legend reward; set 2 has 38 cards.
    /// </summary>
    public class Jobs1AchievementTests
    {
        [Fact]
        public void BuyingAPackUnlocksFirstPackWhoseRewardIsClaimedOnce()
        {
            var f = new SportsDataFixture();
            // A new team has nothing pending, so the update returns no newly unlocked achievements
            // before any pack is bought.
            Assert.Empty(f.Do(TransformApi.UpdateAchievementState));
            f.Do(TransformApi.PurchaseCardPack, new TransformApi.PurchaseCardPackParams { cardPackType = "pack_basic" });
            AchievementState achievements = f.Proxy.GetDocument<AchievementState>();
            Assert.True(achievements.HasAchieved("first_pack"));
            Assert.False(achievements.HasClaimed("first_pack"));
            Assert.False(achievements.HasAchieved("first_win"));
            int standard = f.Balance(CurrencyType.Standard);

            // The same id is listed twice; the single reward returned shows a duplicate is claimed
            // once, paying 100 Standard rather than 200.
            var claim = new TransformApi.ClaimPendingRewardInput { rewardIds = new List<string> { "first_pack", "first_pack" } };
            GeneralReward reward = Assert.Single(f.Do(TransformApi.ClaimPendingReward, claim));
            Assert.Equal("first_pack", reward.Id);
            Assert.Equal(standard + 100, f.Balance(CurrencyType.Standard));
            // The document fetched before the claim already reports it, so the claim changes the
            // AchievementState in place.
            Assert.True(achievements.HasClaimed("first_pack"));
            // Repeating the whole request yields nothing and leaves the balance at standard + 100,
            // so a claimed reward is not paid again.
            Assert.Empty(f.Do(TransformApi.ClaimPendingReward, claim));
            Assert.Equal(standard + 100, f.Balance(CurrencyType.Standard));
        }

        [Fact]
        public void IncrementClientAchievementStatAddsUnderItsPath()
        {
            var f = new SportsDataFixture();
            var input = new TransformApi.UpdateClientAchievementStateInput { stat = ClientAchievementStat.ClientComplete, path = new[] { "Tutorial", "Kick" }, amount = 2 };
            f.Do(TransformApi.IncrementClientAchievementStat, input);
            f.Do(TransformApi.IncrementClientAchievementStat, input);
            AchievementStatTracker tracker = f.Proxy.GetDocument<AchievementStatTracker>();
            // Two increments of 2 under Tutorial/Kick give 4; the sum over Tutorial is also 4
            // because Kick is the only path beneath it.
            Assert.Equal(4, tracker.GetValue(AchievementStat.ClientComplete, "Tutorial", "Kick"));
            Assert.Equal(4, tracker.GetValueSum(AchievementStat.ClientComplete, "Tutorial"));
        }

        [Fact]
        public void ClaimCardCatalogRewardGivesTheLegendForACompleteSetOnlyOnce()
        {
            var f = new SportsDataFixture();
            PlayerDBData playerdb = f.Params.tuning.playerdb;
            int collected, total;
            // Set 1 reads 7 / 7 although the legend card is absent, so the reward card is not
            // among the counted cards; set 2 starts at 0 of 38.
            Assert.Equal("7 / 7", playerdb.GetCardCollectedDisplayText(f.Proxy, Country.None, 1, out collected, out total));
            Assert.Equal("0 / 38", playerdb.GetCardCollectedDisplayText(f.Proxy, Country.None, 2, out collected, out total));
            Assert.True(playerdb.DoesPlayerHaveAllCardsInSet(Country.None, 1, f.Proxy));

            var incomplete = new TransformApi.ClaimCardCatalogRewardParams { country = Country.None, cardSet = 2 };
            // Set 2 is incomplete, so the claim throws instead of returning a failure.
            Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.ClaimCardCatalogReward, incomplete));

            var set1 = new TransformApi.ClaimCardCatalogRewardParams { country = Country.None, cardSet = 1 };
            f.Do(TransformApi.ClaimCardCatalogReward, set1);
            Assert.Contains("legend_qb_1", f.Proxy.userTeam.inventory.players.Select(id => f.Proxy.players[id].templateId));
            Assert.True(CardCatalogRewardState.HasReward(f.Proxy, Country.None, 1));
            // Receiving the legend card leaves the count at 7 / 7.
            Assert.Equal("7 / 7", playerdb.GetCardCollectedDisplayText(f.Proxy, Country.None, 1, out collected, out total));
            Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.ClaimCardCatalogReward, set1));
            // The inventory held nothing before the claim, so the refused second claim added no
            // second legend.
            Assert.Single(f.Proxy.userTeam.inventory.players);
        }
    }
}
