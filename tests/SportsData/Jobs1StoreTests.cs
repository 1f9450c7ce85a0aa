/*
 * Checks store transforms run through SportsDataFixture.Do. Card-pack purchases charge the price
 * and place the drawn cards in the team inventory. When funds are short they return null and leave
 * the saved documents identical, and under the same seed they repeat exactly. Currency purchases
 * add the item amount, apply the first-purchase bonus once, record receipt ids per bundle and
 * grant bundle rewards. Describe and Docs turn results and saved state into comparable strings,
 * and Receipt builds purchase parameters for one bundle and receipt id.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SportsData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Card packs and currency: what the store screens run.
    /// </summary>
    public class Jobs1StoreTests
    {
        /// <summary>
        /// Renders each drawn item as a short tag so two draws can be compared as string lists. Any
        /// item of another type falls back to its type name.
        /// </summary>
        private static List<string> Describe(InventoryItemList items)
        {
            return items.GetAll<InventoryItemData>().Select(i =>
                i is PlayerData p ? "P:" + p.templateId + ":" + p.rank :
                i is BoostData b ? "B:" + b.TemplateId :
                i is CurrencyItemData c ? "C:" + c._ctype + c._amount : i.GetType().Name).ToList();
        }

        /// <summary>
        /// The user, team, players and boosts as saved.
        /// </summary>
        internal static string Docs(SportsDataFixture f)
        {
            // Serialising all four documents into one string lets a test compare the whole saved
            // state before and after a transform with a single equality.
            return JsonConvert.SerializeObject(new object[] { f.Proxy.user, f.Proxy.userTeam, f.Proxy.players.All, f.Proxy.boosts.All });
        }

        [Fact]
        public void PurchaseCardPackChargesThePriceAndAddsTheDrawnCards()
        {
            var f = new SportsDataFixture();
            TeamData team = f.Proxy.userTeam;
            InventoryItemList cards = f.Do(TransformApi.PurchaseCardPack, new TransformApi.PurchaseCardPackParams { cardPackType = "pack_basic" });

            Assert.Equal(3, cards.Count());
            // Packs can contain currency, so the drawn currency is subtracted to isolate the
            // price. From the starting 1000, a 500 price leaves 500.
            Assert.Equal(500, f.Balance(CurrencyType.Standard) - cards.GetAll<CurrencyItemData>().Sum(c => c._amount));
            foreach (PlayerData p in cards.GetAll<PlayerData>())
            {
                Assert.Contains(p._id, team.inventory.players);
                Assert.Contains(p.rank, new[] { ItemRank.Bronze, ItemRank.Silver });
            }
            foreach (BoostData b in cards.GetAll<BoostData>())
            {
                Assert.Contains(b._id, team.inventory.boosts);
            }

            // pack_premium: 5 cards of Silver and up, boosts or energy, for 100 Premium.
            f.Do(TransformApi.__DebugAddToCurrency, new TransformApi.__DebugCurrencyParams { PremiumAmt = 60 });
            // The purchase runs at Start so that the energy level read at Start.Ticks below sees
            // the same clock.
            InventoryItemList premium = SportsDataFixture.At(SportsDataFixture.Start, () => f.Do(TransformApi.PurchaseCardPack, new TransformApi.PurchaseCardPackParams { cardPackType = "pack_premium" }));
            Assert.Equal(5, premium.Count());
            // The starting 50 Premium plus the 60 added comes to 110, and the 100 price leaves 10.
            Assert.Equal(10, f.Balance(CurrencyType.Premium));
            Assert.All(premium.GetAll<PlayerData>(), p => Assert.True(p.rank >= ItemRank.Silver));
            int energy = premium.GetAll<EnergyItemData>().Sum(e => e._amount);
            Assert.True(energy > 0);
            // Drawn energy items are credited on top of the level of 10 held at Start.
            Assert.Equal(10 + energy, f.Proxy.user.energy.GetCurrentEnergyData(f.Params.tuning, SportsDataFixture.Start.Ticks).energyLevel);
        }

        [Fact]
        public void PurchaseCardPackWithTooLittleCurrencyRefusesAndChangesNothing()
        {
            var f = new SportsDataFixture();
            string before = Docs(f);
            // pack_premium costs 100 Premium; a new team has 50.
            InventoryItemList cards = f.Do(TransformApi.PurchaseCardPack, new TransformApi.PurchaseCardPackParams { cardPackType = "pack_premium" });
            // A refused purchase is reported by a null result rather than an exception, and the
            // snapshot comparison shows nothing was written.
            Assert.Null(cards);
            Assert.Equal(before, Docs(f));
        }

        [Fact]
        public void TheSameSeedGivesTheSameCards()
        {
            var a = new SportsDataFixture(seed: 7);
            var b = new SportsDataFixture(seed: 7);
            var p = new TransformApi.PurchaseCardPackParams { cardPackType = "pack_basic" };
            // Two fixtures seeded alike produce identical card lists, so pack draws depend only on
            // the seed and the state.
            Assert.Equal(Describe(a.Do(TransformApi.PurchaseCardPack, p)), Describe(b.Do(TransformApi.PurchaseCardPack, p)));
        }
    
        /// <summary>
        /// The receipt text is built from receiptId, so each id gives a distinct receipt.
        /// </summary>
        private static TransformApi.PurchaseCurrencyParams Receipt(string bundle, IAPStoreItemType type, CurrencyType currency, string receiptId)
        {
            return new TransformApi.PurchaseCurrencyParams
            {
                BillingPlatform = "GooglePlay", StoreItemType = type, BundleID = bundle, CurrencyType = currency,
                Receipt = "receipt-" + receiptId, ReceiptID = receiptId,
            };
        }

        [Fact]
        public void PurchaseCurrencyAddsTheItemAmountTheFirstPurchaseBonusOnceAndRecordsTheReceipt()
        {
            var f = new SportsDataFixture();
            var first = f.Do(TransformApi.PurchaseCurrency, Receipt("iap.premium_small", IAPStoreItemType.IAP_PREMIUM_STORE_ITEM, CurrencyType.Premium, "r1"));
            Assert.Equal(100, first.AmountPurchased);
            // The starting 50 Premium plus the 100 purchased gives 150.
            Assert.Equal(150, f.Balance(CurrencyType.Premium));
            // first_purchase: premium_small raises the energy cap by 2, once.
            Assert.Equal(BonusRewardType.EnergyCap, first.PurchaseBonusReward.BonusRewardType);
            Assert.Equal(12, f.Proxy.user.energy.GetEnergyMaxValue(f.Params.tuning));

            var second = f.Do(TransformApi.PurchaseCurrency, Receipt("iap.premium_small", IAPStoreItemType.IAP_PREMIUM_STORE_ITEM, CurrencyType.Premium, "r2"));
            Assert.Null(second.PurchaseBonusReward);
            // Once the first-purchase bonus has been used, no active bonus remains, so later
            // purchases get none.
            Assert.Null(TransformApi.GetActivePurchaseBonus(f.Params.tuning, f.Proxy.purchaseHistoryData));
            Assert.Equal(250, f.Balance(CurrencyType.Premium));
            // Receipt ids are kept per bundle in purchase order.
            Assert.Equal(new[] { "r1", "r2" }, f.Proxy.purchaseHistoryData.purchaseRecords["iap.premium_small"]);

            // The funds check is inclusive: exactly the 250 balance passes and 251 fails.
            Assert.True(f.Do(TransformApi.CheckSufficientFunds, new TransformApi.CheckSufficientFundsParams { price = new CurrencyDict { { CurrencyType.Premium, 250 } } }));
            Assert.False(f.Do(TransformApi.CheckSufficientFunds, new TransformApi.CheckSufficientFundsParams { price = new CurrencyDict { { CurrencyType.Premium, 251 } } }));
        }

        [Fact]
        public void PurchaseCurrencyOfABundleGrantsItsRewardWithoutTheBonus()
        {
            var f = new SportsDataFixture();
            var result = f.Do(TransformApi.PurchaseCurrency, Receipt("iap.value_bundle", IAPStoreItemType.IAP_CARDPACK_STORE_ITEM, CurrencyType.Standard, "r1"));
            Assert.Equal(3000, result.AmountPurchased);
            // The starting 1000 Standard plus the 3000 purchased gives 4000.
            Assert.Equal(4000, f.Balance(CurrencyType.Standard));
            PlayerData card = Assert.Single(result.purchasedRewards.PlayerCards);
            Assert.Equal("gold_qb_1", card.templateId);
            Assert.Contains(card._id, f.Proxy.userTeam.inventory.players);
            // This is the team's first purchase, yet buying a card-pack bundle yields no purchase
            // bonus.
            Assert.Null(result.PurchaseBonusReward);
        }
}
}
