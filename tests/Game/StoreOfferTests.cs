/*
 * Drives store offers the way Swrve deep links reach the game: each link is raised as a
 * SwrveDeeplinkEvent and the screens are left to settle. Activated offers are checked in the
 * store's Specials tab and in the top menu. One offer is then claimed for premium currency, and
 * its reward is checked locally, on screen and on the server. A real-money offer whose purchase
 * fails must stay claimable, and the last test covers the store tab, duplicate offer, video and
 * unknown links.
 */
using System.Linq;
using dalnevex.soccer;
using SportsData;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Store offers (activated by Swrve deep links) in the store and the top menu, claiming one, and
    /// the store's other deep links.
    /// </summary>
    public class StoreOfferTests
    {
        /// <summary>
        /// Raises the event as a Swrve button would, then settles, so each link's screens are
        /// finished before the next link is raised.
        /// </summary>
        private static void DeepLink(string link)
        {
            EventManager.Raise(new SwrveDeeplinkEvent { EventString = link });
            StoreKit.Settle();
        }

        [Fact]
        public void ActivatedOffersShowWithTheirCountdownAndClaimingOneGivesItsReward()
        {
            using (GameBoot boot = StoreKit.Boot())
            {
                DeepLink("activate_store_offer|offer_daily_coins");
                DeepLink("activate_store_offer|offer_starter");
                DeepLink("activate_store_offer|offer_value");
                // Sorted because the order of the dictionary's keys is not part of what is tested.
                Assert.Equal(new[] { "offer_daily_coins", "offer_starter", "offer_value" }, StoreKit.User.GetDocument<StoreOfferState>().activeOffers.Keys.OrderBy(k => k));

                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.Specials);
                // The joined one-time offers share a combined view, the repeating one has its own.
                StoreOfferCombinedView combined = Assert.Single(store.GetComponentsInChildren<StoreOfferCombinedView>());
                Assert.Equal("Value Bundle", StoreKit.Find<TMPro.TextMeshProUGUI>(combined, "Title").text);
                Assert.Equal("$1.99", StoreKit.Find<TMPro.TextMeshProUGUI>(StoreKit.Find<Transform>(combined, "Offer1"), "Price").text);
                // A digit from 1 to 9 shows that the countdown has not run out.
                Assert.Matches("[1-9]", StoreKit.Find<TMPro.TextMeshProUGUI>(combined, "Time").text);
                StoreOfferViewModel daily = Assert.Single(store.GetComponentsInChildren<StoreOfferViewModel>());
                Assert.Equal("5", StoreKit.Find<TMPro.TextMeshProUGUI>(daily, "Price").text);

                // The top menu's button counts down the first one-time offer.
                StoreOfferTopMenuViewModel topOffer = ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().GetComponentInChildren<StoreOfferTopMenuViewModel>();
                Assert.False(topOffer.Model.IsOfferRepeating());
                Assert.Matches("[1-9]", StoreKit.Find<TMPro.TextMeshProUGUI>(topOffer, "RemainingTime").text);

                // Daily coins costs 5 premium and gives 250 standard: 50 − 5 = 45 premium and 1000
                // + 250 = 1250 standard.
                StoreKit.Click(daily, "Purchase");
                Assert.Equal(1250, StoreKit.Balance(CurrencyType.Standard));
                Assert.Equal(45, StoreKit.Balance(CurrencyType.Premium));
                Assert.Equal(Scenes.GeneralRewards, StoreKit.Current);
                Assert.Equal("250", StoreKit.Find<TMPro.TextMeshProUGUI>(StoreKit.Find<Transform>(ScreenManager.Instance.GetScreen<UIScreen_GeneralRewards>(), "Cash"), "Amount").text);
                string teamId = boot.Game.GetLocalTeamId();
                // Polls the server's copy of the team for up to 10 steps until the new balance
                // arrives, so the claim is synced and not only local.
                Assert.True(GameBoot.StepUntil(() => boot.Server.GetTeamState(teamId)["user"]["currency"]["balance"].ToObject<System.Collections.Generic.Dictionary<CurrencyType, int>>()[CurrencyType.Standard] == 1250, 10));

                // Claimed, the repeating offer waits a day.
                Assert.Equal(StoreOfferClaimResult.OfferOnCoolDown, new StoreOffer("offer_daily_coins").CanClaimOffer());
            }
        }

        [Fact]
        public void AnOfferSoldForRealMoneyIsNotClaimedWhenTheBillingStandInDoesNotPay()
        {
            using (StoreKit.Boot())
            {
                DeepLink("activate_store_offer|offer_starter");
                StoreKit.OpenStore(StoreIAPTabType.Specials);
                StoreOfferTopMenuViewModel topOffer = ScreenManager.Instance.GetScreen<UIOverlay_TopMenu>().GetComponentInChildren<StoreOfferTopMenuViewModel>();
                // The top menu's Offer button opens the pack dialog for the starter offer.
                StoreKit.Click(topOffer, "Offer");
                Assert.Equal("DialogOfferPack-offer_starter", StoreKit.Dialog);

                StoreKit.Click(ModalDialogManager.Instance.Dialogs[0].shown, "Purchase");
                // The purchase isn't paid, so the game reports a failed purchase for the offer's
                // product. The offer stays claimable and premium currency stays at 50.
                Assert.Equal("DialogIAPPurchaseFailed-iap.starter_bundle", Manager<GameMessageManager>.Instance.LastMessage.messageName);
                Assert.Equal(StoreOfferClaimResult.OK, new StoreOffer("offer_starter").CanClaimOffer());
                Assert.Equal(50, StoreKit.Balance(CurrencyType.Premium));
            }
        }

        [Fact]
        public void DeepLinksOpenTheStoreTabsPlayVideosAndOpenOtherLinksAsAddresses()
        {
            using (StoreKit.Boot())
            {
                DeepLink("store|cards");
                Assert.Equal(Scenes.Store, StoreKit.Current);
                UIScreen_Store store = ScreenManager.Instance.GetScreen<UIScreen_Store>();
                Assert.True(StoreKit.Find<Transform>(store, "Scroller_CardPacks").gameObject.activeSelf);

                // The command and tab name are matched regardless of case and surrounding spaces,
                // and switching tabs hides the card packs scroller.
                DeepLink(" STORE | Gold ");
                Assert.True(StoreKit.Find<Transform>(store, "Scroller_PremiumCurrency").gameObject.activeSelf);
                Assert.False(StoreKit.Find<Transform>(store, "Scroller_CardPacks").gameObject.activeSelf);

                // An offer already running is not started again.
                DeepLink("activate_store_offer|offer_daily_coins");
                DeepLink("activate_store_offer|offer_daily_coins");
                Assert.Single(StoreKit.User.GetDocument<StoreOfferState>().activeOffers);

                // No provider has a video, so the game shows its no-video dialog.
                DeepLink("rewarded_video|Energy");
                Assert.Equal("DialogNoVideoAvailable", StoreKit.Dialog);

                string logged = null;
                // Error logs are caught only while the link is handled. A link the game doesn't
                // recognise is logged as an error and then opened as an address.
                Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) logged = text; };
                Application.logMessageReceived += log;
                DeepLink("https://127.0.0.1/news");
                Application.logMessageReceived -= log;
                Assert.Contains("Defaulting to OpenURL", logged);
            }
        }
    }
}
