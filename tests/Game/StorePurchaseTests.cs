/*
 * Exercises purchases from the store screen of a freshly booted game, which starts with 1000
 * standard and 50 premium currency. AddCurrency changes those balances through the debug
 * transform, so a test can create a given shortfall. Real-money items go through Unibiller. When
 * unpaid, they fail and leave balances, purchase history and transaction state unchanged. When set
 * to succeed on Android, the receipt is parsed, recorded and credited. Rewarded video and offer
 * wall tiles are checked by the dialog or event they cause.
 */
using System.Linq;
using dalnevex.soccer;
using SportsData;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Buying in the store: too little currency, currency for real money through the billing
    /// stand-in, energy, and the video and offer wall tiles.
    /// </summary>
    public class StorePurchaseTests
    {
        /// <summary>
        /// Negative amounts take currency away, and the change goes through the game state manager
        /// like any other transform.
        /// </summary>
        private static void AddCurrency(int standard, int premium)
        {
            Manager<GameStateManager>.Instance.DoTransform(TransformApi.__DebugAddToCurrency, new TransformApi.__DebugCurrencyParams { StandardAmt = standard, PremiumAmt = premium });
        }

        [Fact]
        public void TooLittleCurrencyForACardPackShowsThatCurrencysDialogWhoseYesOpensItsTab()
        {
            using (StoreKit.Boot())
            {
                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.CardPacks);
                int players = StoreKit.User.userTeam.inventory.players.Count;

                // Pack1 of the first joined pack costs more premium currency than the 50 on hand.
                // The purchase stops at a not-enough dialog without spending, adding cards or
                // leaving a transaction pending.
                StoreKit.Click(store.GetComponentsInChildren<JoinedCardPack>(true).First(), "Pack1");

                Assert.Equal("DialogNotEnoughGold", StoreKit.Dialog);
                Assert.Equal(50, StoreKit.Balance(CurrencyType.Premium));
                Assert.Equal(players, StoreKit.User.userTeam.inventory.players.Count);
                Assert.False(PurchaseManager.Instance.TranscationPending);

                // Yes closes the dialog and switches the store to the tab that sells the missing
                // currency.
                StoreKit.AnswerDialog("Yes");
                Assert.Null(StoreKit.Dialog);
                Assert.True(StoreKit.Find<Transform>(store, "Scroller_PremiumCurrency").gameObject.activeSelf);

                // A pack priced in Standard currency asks for bucks.
                AddCurrency(-600, 0);
                // Back to the card packs tab, since Yes above moved the store to premium currency.
                StoreKit.Click(store, "Tab_CardPacks");
                StoreKit.Click(store.GetComponentsInChildren<JoinedCardPack>(true).First(), "Pack0");
                Assert.Equal("DialogNotEnoughBucks", StoreKit.Dialog);
                Assert.Equal(400, StoreKit.Balance(CurrencyType.Standard));
                StoreKit.AnswerDialog("Yes");
                Assert.True(StoreKit.Find<Transform>(store, "Scroller_SecondaryCurrency").gameObject.activeSelf);
            }
        }

        [Fact]
        public void CurrencyForRealMoneyIsNotPaidByTheBillingStandInSoNothingIsCredited()
        {
            using (StoreKit.Boot())
            {
                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.PremiumCurrency);
                // Unibiller isn't set to pay for this product, so the purchase fails with a dialog
                // naming it, and nothing is credited or recorded.
                StoreKit.Click(store.GetComponentsInChildren<PurchaseStoreItem>(true).First(), "StorePremiumItem(Clone)");

                Assert.Equal("DialogIAPPurchaseFailed-iap.premium_small", StoreKit.Dialog);
                Assert.Equal(50, StoreKit.Balance(CurrencyType.Premium));
                Assert.False(PurchaseManager.Instance.TranscationPending);
                Assert.Empty(StoreKit.User.purchaseHistoryData.purchaseRecords);
                Assert.Equal(Scenes.Store, StoreKit.Current);
            }
        }

        [Fact]
        public void APaidPurchaseParsesTheGooglePlayReceiptCreditsTheCurrencyAndShowsIt()
        {
            using (GameBoot boot = StoreKit.Boot())
            {
                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.PremiumCurrency);
                // On Android the game reads the receipt in its Google Play form. The finally block
                // resets the platform and the purchase switch even if the click throws, so other
                // tests again see unpaid purchases on the usual platform.
                Host.SetPlatform(RuntimePlatform.Android);
                Unibiller.TestSetPurchaseSucceeds("iap.premium_small");
                try
                {
                    StoreKit.Click(store.GetComponentsInChildren<PurchaseStoreItem>(true).First(), "StorePremiumItem(Clone)");
                }
                finally
                {
                    Unibiller.TestSetPurchaseSucceeds("iap.premium_small", false);
                    Host.SetPlatform(RuntimePlatform.LinuxPlayer);
                }

                Assert.Equal(150, StoreKit.Balance(CurrencyType.Premium));
                // Exactly one receipt is recorded under the product, and its id parses as a GUID.
                string receiptId = Assert.Single(StoreKit.User.purchaseHistoryData.purchaseRecords["iap.premium_small"]);
                Assert.True(System.Guid.TryParse(receiptId, out _));
                Assert.Equal(Scenes.GeneralRewards, StoreKit.Current);
                UIScreen_GeneralRewards rewards = ScreenManager.Instance.GetScreen<UIScreen_GeneralRewards>();
                Assert.Equal("100", StoreKit.Find<TMPro.TextMeshProUGUI>(StoreKit.Find<Transform>(rewards, "Gold"), "Amount").text);
                string teamId = boot.Game.GetLocalTeamId();
                // Waits up to 10 steps for the server's copy of the team to reach 150 premium.
                Assert.True(GameBoot.StepUntil(() => boot.Server.GetTeamState(teamId)["user"]["currency"]["balance"].ToObject<System.Collections.Generic.Dictionary<CurrencyType, int>>()[CurrencyType.Premium] == 150, 10));
            }
        }

        [Fact]
        public void EnergyIsBoughtWithPremiumCurrencyUnlessThereIsTooLittle()
        {
            using (StoreKit.Boot())
            {
                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.Energy);
                int energy = StoreKit.User.user.GetEnergyByType(EnergyType.GameEnergy).GetCurrentEnergyData(StoreKit.User.tuning, ServerTime.UtcNow.Ticks).energyLevel;

                StoreKit.Click(store, "StoreGameEnergy(Clone)");
                // One energy purchase costs 10 premium and gives 5 energy: 50 − 10 = 40 premium.
                Assert.Equal(40, StoreKit.Balance(CurrencyType.Premium));
                Assert.Equal(energy + 5, StoreKit.User.user.GetEnergyByType(EnergyType.GameEnergy).GetCurrentEnergyData(StoreKit.User.tuning, ServerTime.UtcNow.Ticks).energyLevel);
                Assert.Equal(Scenes.GeneralRewards, StoreKit.Current);

                // Reopened because the purchase moved the game on to the rewards screen.
                store = StoreKit.OpenStore(StoreIAPTabType.Energy);
                // 40 − 35 leaves 5 premium, less than the price of 10, so the not-enough-gold
                // dialog shows and the store stays current.
                AddCurrency(0, -35);
                StoreKit.Click(store, "StoreGameEnergy(Clone)");
                Assert.Equal("DialogNotEnoughGold", StoreKit.Dialog);
                Assert.Equal(5, StoreKit.Balance(CurrencyType.Premium));
                Assert.Equal(Scenes.Store, StoreKit.Current);
            }
        }

        [Fact]
        public void TheVideoAndOfferWallTilesReachTheirServicesWhichHaveNothingToShow()
        {
            using (GameBoot boot = StoreKit.Boot())
            {
                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.PremiumCurrency);
                string offerWall = null;
                // The offer wall tile raises DisableSyncOnPauseEvent with its reason; the listener
                // records that reason and is removed right after the click.
                var listener = EventManager.AddListener<DisableSyncOnPauseEvent>((e, t) => offerWall = e.Reason);

                StoreKit.Click(store, "StoreRewardedVideo(Clone)");
                Assert.Equal("DialogNoVideoAvailable", StoreKit.Dialog);
                Assert.False(PurchaseManager.Instance.TranscationPending);

                StoreKit.Click(store, "StoreOfferWall(Clone)");
                listener.Remove();
                Assert.Equal("TapjoyOfferWall", offerWall);
                Assert.False(PurchaseManager.Instance.TranscationPending);

                // Once the offer wall has closed, a pause sends what changed.
                AddCurrency(7, 0);
                ManagerBehaviour.Instance.SendMessage("OnApplicationPause", true);
                string teamId = boot.Game.GetLocalTeamId();
                Assert.True(GameBoot.StepUntil(() => boot.Server.GetTeamState(teamId)["user"]["currency"]["balance"].ToObject<System.Collections.Generic.Dictionary<CurrencyType, int>>()[CurrencyType.Standard] == 1007, 10));
            }
        }
    }
}
