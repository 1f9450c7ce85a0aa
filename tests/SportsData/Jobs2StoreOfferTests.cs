/*
 * Tests store offers through StoreOfferState.CanClaimOffer and the activate, claim, purchase and
 * tree-update transforms. CanClaimOffer reports a claim status for an offer at a given time.
 * Transforms run inside SportsDataFixture.At so they see the chosen time, while CanClaim takes its
 * time directly as ticks. An offer is activated before it is claimed. Buying a bundle offer opens
 * a tree, whose next offer becomes claimable after a delay and later expires if left unbought.
 */
using System;
using SportsData;
using Xunit;

namespace Tests
{
    public class Jobs2StoreOfferTests
    {
        /// <summary>
        /// Passes the time as ticks, together with the store offer tuning and the user's proxy.
        /// </summary>
        private static StoreOfferClaimResult CanClaim(SportsDataFixture f, string offer, DateTime time)
        {
            return f.Proxy.GetDocument<StoreOfferState>().CanClaimOffer(offer, time.Ticks, f.Params.tuning.storeoffers, f.Proxy);
        }

        [Fact]
        public void ARepeatingOfferIsPaidForOnceAPeriodWhileFundsLast()
        {
            var f = new SportsDataFixture();
            DateTime now = SportsDataFixture.Start;
            var claim = new TransformApi.ClaimStoreOfferParams() { offerKey = "offer_daily_coins", billingPlatform = "GooglePlay" };
            int premium = f.Balance(CurrencyType.Premium);
            int standard = f.Balance(CurrencyType.Standard);

            // Before activation the offer reports OK_Unstarted; after ActivateStoreOffer at the
            // same time it reports OK.
            Assert.Equal(StoreOfferClaimResult.OK_Unstarted, CanClaim(f, "offer_daily_coins", now));
            SportsDataFixture.At(now, () => {
                f.Do(TransformApi.ActivateStoreOffer, new TransformApi.ActivateStoreOfferParams() { offerKey = "offer_daily_coins", billingPlatform = "GooglePlay" });
                Assert.Equal(StoreOfferClaimResult.OK, CanClaim(f, "offer_daily_coins", now));
                // The first claim costs 5 premium, grants 250 standard and counts one claim.
                var result = f.Do(TransformApi.ClaimStoreOffer, claim);
                Assert.True(result.success);
                Assert.Equal(1, result.claimedOfferState.ClaimedCount);
            });
            Assert.Equal(premium - 5, f.Balance(CurrencyType.Premium));
            Assert.Equal(standard + 250, f.Balance(CurrencyType.Standard));

            // On cooldown for a day; then claimable again, until the price cannot be paid.
            Assert.Equal(StoreOfferClaimResult.OfferOnCoolDown, CanClaim(f, "offer_daily_coins", now.AddHours(23)));
            SportsDataFixture.At(now.AddHours(23), () =>
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.ClaimStoreOffer, claim)));
            SportsDataFixture.At(now.AddDays(1).AddSeconds(1), () => f.Do(TransformApi.ClaimStoreOffer, claim));
            Assert.Equal(premium - 10, f.Balance(CurrencyType.Premium));

            // Adding the negative of the balance brings premium to zero, so on day three the check
            // reports InsufficientFunds and the claim throws.
            f.Do(TransformApi.__DebugAddToCurrency, new TransformApi.__DebugCurrencyParams() { PremiumAmt = -f.Balance(CurrencyType.Premium) });
            Assert.Equal(StoreOfferClaimResult.InsufficientFunds, CanClaim(f, "offer_daily_coins", now.AddDays(3)));
            SportsDataFixture.At(now.AddDays(3), () =>
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.ClaimStoreOffer, claim)));
        }

        [Fact]
        public void AnOfferOutsideItsWindowCannotStart()
        {
            var f = new SportsDataFixture();
            // At the fixture start this offer is outside its time window: the check reports
            // InvalidTime and activation throws, while at a time within the window it reports
            // OK_Unstarted.
            Assert.Equal(StoreOfferClaimResult.InvalidTime, CanClaim(f, "offer_weekend", SportsDataFixture.Start));
            SportsDataFixture.At(SportsDataFixture.Start, () =>
                Assert.Throws<InvalidTransformationException>(() => f.Do(TransformApi.ActivateStoreOffer, new TransformApi.ActivateStoreOfferParams() { offerKey = "offer_weekend" })));
            Assert.Equal(StoreOfferClaimResult.OK_Unstarted, CanClaim(f, "offer_weekend", new DateTime(2020, 1, 5)));
        }

        [Fact]
        public void ABoughtBundleOfferIsClaimedOnceAndItsTreeOffersTheNextOne()
        {
            var f = new SportsDataFixture();
            DateTime now = SportsDataFixture.Start;
            int premium = f.Balance(CurrencyType.Premium);
            GeneralReward bought = null;
            SportsDataFixture.At(now, () => {
                f.Do(TransformApi.ActivateStoreOffer, new TransformApi.ActivateStoreOfferParams() { offerKey = "offer_starter", billingPlatform = "GooglePlay" });
                // What the offer will give, drawn from its saved seed as at claim (a preview that
                // leaves the player's generator alone).
                var preview = new ApiParams() { tuning = f.Params.tuning, consumeIds = false };
                // The offer's saved generalRewardsSeed is loaded into the preview params before
                // CreateOfferGeneralReward, so the preview draws the same reward the claim will
                // give.
                preview.r.SetState(f.Proxy.GetDocument<StoreOfferState>().GetOfferData("offer_starter").generalRewardsSeed);
                GeneralReward offered = TransformApi.CreateOfferGeneralReward(preview, f.State, "offer_starter", "GooglePlay", f.Params.tuning.storeoffers);
                Assert.Equal(200, offered.Currency[CurrencyType.Premium]);

                // The store purchase pays the offer's bundle and keeps it for the claim.
                bought = f.Do(TransformApi.PurchaseCurrency, new TransformApi.PurchaseCurrencyParams() {
                    BillingPlatform = "GooglePlay", StoreItemType = IAPStoreItemType.IAP_CARDPACK_STORE_ITEM, BundleID = "iap.starter_bundle",
                    Receipt = "receipt", ReceiptID = "r1", StoreOffer = "offer_starter", CurrencyType = CurrencyType.Premium }).purchasedRewards;
                var claimed = f.Do(TransformApi.ClaimStoreOffer, new TransformApi.ClaimStoreOfferParams() { offerKey = "offer_starter", billingPlatform = "GooglePlay" });
                // The claim returns the very reward object the purchase paid rather than a new
                // draw, and premium rises by 200 only once.
                Assert.Same(bought, claimed.rewarded);
            });
            Assert.Equal(premium + 200, f.Balance(CurrencyType.Premium));
            // After the claim the offer reports OfferClaimed, and its tree becomes active.
            Assert.Equal(StoreOfferClaimResult.OfferClaimed, CanClaim(f, "offer_starter", now));
            Assert.Contains("after_starter", f.Proxy.GetDocument<StoreOfferState>().activeTrees.Keys);

            // The tree's next offer opens an hour after the purchase.
            SportsDataFixture.At(now.AddMinutes(30), () => f.Do(TransformApi.UpdateStoreTree));
            // At 30 minutes the next offer is still only unstarted. At one hour the tree update
            // starts it and removes the tree from activeTrees.
            Assert.Equal(StoreOfferClaimResult.OK_Unstarted, CanClaim(f, "offer_value", now.AddMinutes(30)));
            SportsDataFixture.At(now.AddHours(1), () => f.Do(TransformApi.UpdateStoreTree));
            Assert.Equal(StoreOfferClaimResult.OK, CanClaim(f, "offer_value", now.AddHours(1)));
            Assert.Empty(f.Proxy.GetDocument<StoreOfferState>().activeTrees);

            // Left unbought past its limit, it expires and is declined.
            SportsDataFixture.At(now.AddDays(3), () => f.Do(TransformApi.UpdateStoreTree));
            // On day three, still unbought, it reports OfferExpired.
            Assert.Equal(StoreOfferClaimResult.OfferExpired, CanClaim(f, "offer_value", now.AddDays(3)));
        }
    }
}
