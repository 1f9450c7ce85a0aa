/*
 * Tests drive the store screen through StoreKit: opening it on a tab, reading the tiles built from
 * the tuning, switching tabs, and buying card packs with the standard currency. A purchase is
 * followed across the local state, the rewards screen and the server's copy of the team, which is
 * polled because it updates later than the client. Other tests cover a team already over its card
 * limit and the reduced store shown while the first-play tutorial is unfinished. TabShown is the
 * shared check for which tab is visible.
 */
using System.Linq;
using dalnevex.soccer;
using SportsData;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The store screen and buying card packs with the game's currency.
    /// </summary>
    public class StoreTests
    {
        /// <summary>
        /// A tab counts as shown only when its scroller and the ToggleBG highlight on its tab
        /// button are both active; the object names are built from the enum name, such as
        /// Scroller_CardPacks and Tab_CardPacks.
        /// </summary>
        private static bool TabShown(UIScreen_Store store, StoreIAPTabType tab)
        {
            return StoreKit.Find<Transform>(store, "Scroller_" + tab).gameObject.activeSelf
                && StoreKit.Find<Transform>(StoreKit.Find<Transform>(store, "Tab_" + tab), "ToggleBG").gameObject.activeSelf;
        }

        [Fact]
        public void StoreOpensOnTheAskedTabWithTheTuningsItemsAndTabsSwitch()
        {
            using (StoreKit.Boot())
            {
                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.SecondaryCurrency);
                Assert.Equal(Scenes.Store, StoreKit.Current);
                Assert.True(TabShown(store, StoreIAPTabType.SecondaryCurrency));
                Assert.False(TabShown(store, StoreIAPTabType.CardPacks));

                // Premium: the two packs of the billing platform's store, the video and offer wall tiles.
                Transform premium = StoreKit.Find<Transform>(StoreKit.Find<Transform>(store, "Scroller_PremiumCurrency"), "Content");
                // The true argument includes inactive tiles, so the amounts are read whether or
                // not the premium tab is the visible one, in hierarchy order.
                Assert.Equal(new[] { "100", "550" }, premium.GetComponentsInChildren<PurchaseStoreItem>(true).Select(i => StoreKit.Find<TMPro.TextMeshProUGUI>(i, "Amount").text));
                Assert.Single(premium.GetComponentsInChildren<IAPUIRewardedVideoItem>(true));
                Assert.Single(premium.GetComponentsInChildren<IAPUIOfferWallItem>(true));
                // Single throws if there is not exactly one secondary-currency tile, so this also
                // checks that there is only one.
                Assert.Equal("iap.standard_small", store.GetComponentsInChildren<IAPUICurrencyItem>(true).Single(i => i.TabType == StoreIAPTabType.SecondaryCurrency).item.LocalId);
                // Energy: bought, by video, and the slot machine bundle.
                Assert.Equal(2, store.GetComponentsInChildren<IAPUIEnergyPurchase>(true).Length);
                Assert.Single(store.GetComponentsInChildren<IAPUIEnergyVideoItem>(true));
                Assert.Single(store.GetComponentsInChildren<IAPUIEnergyBundlePurchase>(true));
                // Card packs: one tile a group of the tuning's pack order.
                Assert.Equal(new[] { "Card Packs", "Mega Pack" }, store.GetComponentsInChildren<JoinedCardPack>(true).Select(p => StoreKit.Find<TMPro.TextMeshProUGUI>(p, "Title").text));

                StoreKit.Click(store, "Tab_CardPacks");
                Assert.True(TabShown(store, StoreIAPTabType.CardPacks));
                Assert.False(TabShown(store, StoreIAPTabType.SecondaryCurrency));
            }
        }

        [Fact]
        public void BuyingACardPackPaysWithTheGameCurrencyAddsTheCardsTellsTheServerAndShowsTheReward()
        {
            using (GameBoot boot = StoreKit.Boot())
            {
                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.CardPacks);
                JoinedCardPack packs = store.GetComponentsInChildren<JoinedCardPack>(true).First();
                // The player count is taken before the click so the new cards can be checked as an
                // exact increase.
                int players = StoreKit.User.userTeam.inventory.players.Count;

                StoreKit.Click(packs, "Pack0");

                // 500 paid; each of the pack's three cards may be a currency card of 50..150.
                int balance = StoreKit.Balance(CurrencyType.Standard);
                // With no currency card the balance is exactly 500; with three cards of 150 it is
                // 500 + 450 = 950, so anything outside that range means the price or payout is
                // off.
                Assert.InRange(balance, 500, 950);
                Assert.Equal(Scenes.GeneralRewards, StoreKit.Current);
                UIScreen_GeneralRewards rewards = ScreenManager.Instance.GetScreen<UIScreen_GeneralRewards>();
                Assert.EndsWith(" Pack", StoreKit.Find<TMPro.TextMeshProUGUI>(rewards, "Title").text);
                // activeInHierarchy checks that the first reward spot's Regular view is actually
                // visible, not only enabled on its own.
                Assert.True(StoreKit.Find<Transform>(StoreKit.Find<Transform>(rewards, "Spot0"), "Regular").gameObject.activeInHierarchy);
                // The pack's player cards (it may hold none: boosts and currency only) join the inventory.
                GeneralReward reward = rewards.GetCachedModel<UIScreen_GeneralRewards.SetupParams>().Rewards[0];
                Assert.Equal(players + reward.PlayerCards.Count, StoreKit.User.userTeam.inventory.players.Count);
                Assert.All(reward.PlayerCards, p => Assert.Contains(p._id, StoreKit.User.userTeam.inventory.players));
                string teamId = boot.Game.GetLocalTeamId();
                // The server's team state is read as JSON at user.currency.balance and polled
                // until it equals the client's balance, because the server learns of the purchase
                // after the click returns.
                Assert.True(GameBoot.StepUntil(() => boot.Server.GetTeamState(teamId)["user"]["currency"]["balance"].ToObject<System.Collections.Generic.Dictionary<CurrencyType, int>>()[CurrencyType.Standard] == balance, 10));

                StoreKit.Click(rewards, "Continue");
                Assert.Equal(Scenes.Store, StoreKit.Current);
            }
        }

        [Fact]
        public void ATeamOverItsCardLimitIsToldToMakeRoomAndBuysNothing()
        {
            using (GameBoot boot = StoreKit.Boot())
            {
                boot.Game.DoTransform(TransformApi.__DebugAddToCurrency, new TransformApi.__DebugCurrencyParams { StandardAmt = 3000 });
                // The loop uses <=, so it stops only once the total card count is strictly over
                // MaximumCards; the 3000 added above pays for the mega packs it buys.
                while (StoreKit.User.userTeam.GetTotalCardCount() <= StoreKit.User.tuning.clientdisplay.MaximumCards)
                {
                    boot.Game.DoTransformWithResult(TransformApi.PurchaseCardPack, new TransformApi.PurchaseCardPackParams { cardPackType = "pack_mega" });
                }
                // The balance and card count are taken after the loop so the blocked purchase can
                // be shown to change neither.
                int standard = StoreKit.Balance(CurrencyType.Standard);
                int cards = StoreKit.User.userTeam.GetTotalCardCount();

                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.CardPacks);
                StoreKit.Click(store.GetComponentsInChildren<JoinedCardPack>(true).First(), "Pack0");
                Assert.Equal("DialogCardLimitExceeded", StoreKit.Dialog);
                Assert.Equal(standard, StoreKit.Balance(CurrencyType.Standard));
                Assert.Equal(cards, StoreKit.User.userTeam.GetTotalCardCount());
                // No purchase transaction may be left pending after the dialog blocked the buy.
                Assert.False(PurchaseManager.Instance.TranscationPending);
            }
        }

        [Fact]
        public void DuringTheFirstPlayTutorialTheStoreShowsOnlyTheFirstCardPackAndNoOffers()
        {
            using (StoreKit.Boot(tutorialDone: false))
            {
                // An offer deeplink is raised before the store opens, so the empty offer list
                // below shows that the tutorial store hides offers even when one was asked for.
                EventManager.Raise(new SwrveDeeplinkEvent { EventString = "activate_store_offer|offer_daily_coins" });
                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.CardPacks);
                JoinedCardPack pack = Assert.Single(store.GetComponentsInChildren<JoinedCardPack>(true));
                // The only pack tile sits under a SingleCard parent rather than a grouped row.
                Assert.Equal("SingleCard", pack.transform.parent.name);
                Assert.Empty(store.GetComponentsInChildren<StoreOfferViewModel>());
            }
        }
    }
}
