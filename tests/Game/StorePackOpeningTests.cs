/*
 * Covers UIScreen_MultiPurchase after buying the eight-card pack. BuyMegaPackAndOpenIt buys the
 * pack, finds the new cards by comparing inventories, swipes the pack open and fires the clip's
 * completion event by hand; Summary reads the per-rank rows. The summary fills up as cards are
 * revealed, so the tests step frames until the counts reach what they need. Selling a rank credits
 * each card's grind value in standard currency, and a confirmation is asked only from Gold up,
 * once per rank.
 */
using System.Linq;
using dalnevex.soccer;
using SportsData;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Opening a pack of more than five cards (UIScreen_MultiPurchase): swipe, reveal, summary per
    /// rank, selling, Done.
    /// </summary>
    public class StorePackOpeningTests
    {
        /// <summary>
        /// The pack's cards are the ids present in the inventory after the purchase but not before,
        /// looked up in the player data.
        /// </summary>
        private static UIScreen_MultiPurchase BuyMegaPackAndOpenIt(out System.Collections.Generic.List<PlayerData> pack)
        {
            UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.CardPacks);
            var before = StoreKit.User.userTeam.inventory.players.ToList();
            // Pack0 of the last joined card pack is paid in standard currency, taking the balance
            // from 1000 to the 200 asserted below.
            StoreKit.Click(store.GetComponentsInChildren<JoinedCardPack>(true).Last(), "Pack0");
            Assert.Equal(Scenes.MultiPurchase, StoreKit.Current);
            UIScreen_MultiPurchase screen = ScreenManager.Instance.GetScreen<UIScreen_MultiPurchase>();
            pack = StoreKit.User.userTeam.inventory.players.Except(before).Select(id => StoreKit.User.players[id]).ToList();

            // A swipe to the right over the pack (as the event system hands the drag over), then
            // the pack opening clip's event.
            GameObject area = StoreKit.Find<Transform>(screen, "SwipeArea").gameObject;
            // Pressing at x −200 and releasing at x 150 makes a drag to the right over SwipeArea,
            // which starts the opening clip.
            screen.OnCardPackSwipe(new PointerEventData(null) { pointerDrag = area, pressPosition = new Vector2(-200f, 0f), position = new Vector2(150f, 0f) });
            Assert.Equal("UI_PackOpening_openPack", Host.LastPlayedClip(screen.GetComponent<Animation>()));
            // Raises the clip's completion event directly, which moves the screen on to revealing
            // the cards.
            Host.FireAnimationEvent(screen, "OnPackOpenedCompleted");
            return screen;
        }

        private static CardRankSummaryItem[] Summary(UIScreen_MultiPurchase screen)
        {
            return StoreKit.Find<Transform>(screen, "Summary").GetComponentsInChildren<CardRankSummaryItem>();
        }

        [Fact]
        public void APackIsSwipedOpenRevealedWithASummaryPerRankSoldByRankAndLeftWithDone()
        {
            using (StoreKit.Boot())
            {
                System.Collections.Generic.List<PlayerData> pack;
                UIScreen_MultiPurchase screen = BuyMegaPackAndOpenIt(out pack);
                Assert.Equal(8, pack.Count);
                Assert.Equal(200, StoreKit.Balance(CurrencyType.Standard));
                // Waits up to 20 steps for all 8 cards to appear in the summary counts, then steps
                // 5 more frames.
                Assert.True(GameBoot.StepUntil(() => Summary(screen).Sum(row => row.GetCount()) == 8, 20, 0.05f));
                GameBoot.Step(5);

                // One row a rank, counting the pack's cards of that rank.
                foreach (CardRankSummaryItem row in Summary(screen))
                {
                    Assert.Equal(pack.Count(p => p.rank == row.GetRank()), row.GetCount());
                }

                // Selling the lowest rank: no question for ranks below Gold.
                CardRankSummaryItem lowest = Summary(screen).OrderBy(row => row.GetRank()).First();
                int count = lowest.GetCount();
                int value = StoreKit.User.tuning.prices.GrindCardValue[InventoryItemType.Player][lowest.GetRank()][CurrencyType.Standard];
                StoreKit.Click(lowest, "Sell");
                Assert.Equal(0, lowest.GetCount());
                // For example, 3 cards worth 15 each give 200 + 3 × 15 = 245.
                Assert.Equal(200 + count * value, StoreKit.Balance(CurrencyType.Standard));
                Assert.Equal(8 - count, StoreKit.User.userTeam.inventory.players.Count(id => pack.Any(p => p._id == id)));

                // Review: a card picked in the scroller is sold on its own (confirmed from Gold up);
                // a pack of one rank has none left.
                if (count < pack.Count)
                {
                    StoreKit.Click(screen, "Review");
                    // Picks the first scroller slot that holds a card; selling it on its own
                    // removes only that id.
                    CardProxy picked = StoreKit.Find<Transform>(screen, "CardScroller").GetComponentsInChildren<CardProxy>().First(proxy => proxy.GetDockedCard() != null);
                    string pickedId = picked.GetDockedCard().GetItemData()._id;
                    picked.OnClick();
                    StoreKit.Click(picked, "ConfirmSellButton");
                    // Asked only when the picked card is Gold or better.
                    if (StoreKit.Dialog == "DialogSellPlayers")
                    {
                        StoreKit.AnswerDialog("Confirm");
                    }
                    StoreKit.Settle();
                    Assert.DoesNotContain(pickedId, StoreKit.User.userTeam.inventory.players);
                    // 8 cards minus the rank sold minus the picked card: with a count of 3, this
                    // leaves 4.
                    Assert.Equal(7 - count, Summary(screen).Sum(row => row.GetCount()));
                }

                StoreKit.Click(screen, "Done");
                Assert.Equal(Scenes.Store, StoreKit.Current);
            }
        }

        [Fact]
        public void SellingARankWhileTheCardsAreStillRevealedSellsTheRevealedCardsOfThatRank()
        {
            using (StoreKit.Boot())
            {
                System.Collections.Generic.List<PlayerData> pack;
                UIScreen_MultiPurchase screen = BuyMegaPackAndOpenIt(out pack);
                // Stops as soon as any row counts a card, while the rest are still hidden, which
                // the next assert checks.
                Assert.True(GameBoot.StepUntil(() => Summary(screen).Any(row => row.GetCount() > 0), 20, 0.05f));
                Assert.True(Summary(screen).Sum(row => row.GetCount()) < 8);

                CardRankSummaryItem row = Summary(screen).First(r => r.GetCount() > 0);
                ItemRank rank = row.GetRank();
                int count = row.GetCount();
                int value = StoreKit.User.tuning.prices.GrindCardValue[InventoryItemType.Player][rank][CurrencyType.Standard];
                StoreKit.Click(row, "Sell");
                if (StoreKit.Dialog == "DialogSellPlayers")
                {
                    StoreKit.AnswerDialog("Confirm");
                }
                // Only the revealed cards of that rank are sold and paid for: exactly count cards
                // leave the inventory, all of that rank.
                Assert.Equal(200 + count * value, StoreKit.Balance(CurrencyType.Standard));
                var sold = pack.Where(p => !StoreKit.User.userTeam.inventory.players.Contains(p._id)).ToList();
                Assert.Equal(count, sold.Count);
                Assert.All(sold, p => Assert.Equal(rank, p.rank));
            }
        }

        [Fact]
        public void SellingGoldOrBetterIsConfirmedOnceARankAndACancelSellsNothing()
        {
            using (StoreKit.Boot())
            {
                // The screen is taken from the ScreenManager without opening a pack.
                // ConfirmSellDialog is called directly with rank, count and value, plus the action
                // to run when the sale goes ahead.
                UIScreen_MultiPurchase screen = ScreenManager.Instance.GetScreen<UIScreen_MultiPurchase>();
                int sold = 0;
                // Silver sells at once, without a dialog.
                screen.ConfirmSellDialog(ItemRank.Silver, 3, 30, () => sold++);
                Assert.Equal(1, sold);
                Assert.Null(StoreKit.Dialog);

                screen.ConfirmSellDialog(ItemRank.Gold, 2, 40, () => sold++);
                Assert.Equal("DialogSellPlayers", StoreKit.Dialog);
                // Cancel closes the dialog without running the sale.
                StoreKit.AnswerDialog("Cancel");
                Assert.Equal(1, sold);

                screen.ConfirmSellDialog(ItemRank.Gold, 2, 40, () => sold++);
                StoreKit.AnswerDialog("Confirm");
                Assert.Equal(2, sold);
                // A second Gold sale after a confirmed one goes ahead without asking again.
                screen.ConfirmSellDialog(ItemRank.Gold, 1, 20, () => sold++);
                Assert.Equal(3, sold);
                Assert.Null(StoreKit.Dialog);
            }
        }
    }
}
