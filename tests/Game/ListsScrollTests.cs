/*
 * Drives the game's scrollers with pointer events, frame steps and direct calls, then checks where
 * entries sit, which one is highlighted or selected, and how rows are reused. The card scroller
 * and reward tests boot the whole game with GameBoot and dispose it when their using block ends.
 * The character selection test builds its scroller from a prefab builder and needs no boot.
 * Pointer and Drag turn a horizontal displacement into the begin, drag and end calls a scroller
 * receives, with one frame stepped per drag call.
 */
using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using SportsData;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The scrollers: the upgrade screen's card scroller driven by drags, the reward scroller's
    /// pooled rows, and SportsData's GeneralScroller with character selection items.
    /// </summary>
    public class ListsScrollTests
    {
        private static PointerEventData Pointer(float pressX, float x)
        {
            // Only x carries the movement; the press stays at pressX, and the event is given no
            // event system.
            return new PointerEventData(null) { pressPosition = new Vector2(pressX, 0f), position = new Vector2(x, 0f) };
        }

        /// <summary>
        /// A drag across the view by dx, over the given frames, then let go.
        /// </summary>
        private static void Drag(Scroller scroller, float dx, int frames)
        {
            // Each OnDrag reports a point i/frames of the way along, so the same distance spread
            // over more frames is a slower drag.
            scroller.OnBeginDrag(Pointer(0f, 0f));
            for (int i = 1; i <= frames; i++)
            {
                scroller.OnDrag(Pointer(0f, dx * i / frames));
                GameBoot.Step();
            }
            scroller.OnEndDrag(Pointer(0f, dx));
        }

        /// <summary>
        /// Where the highlighted entry sits across the view (0: on the anchor, the view's centre).
        /// </summary>
        private static float HighlightOffset(CardScroller scroller)
        {
            // The entry's position inside the content plus the content's own shift gives where the
            // entry shows in the view.
            return scroller.HighlightedItem.GetComponent<RectTransform>().anchoredPosition.x + scroller.content.anchoredPosition.x;
        }

        [Fact]
        public void CardScrollerLaysOutScrollsStepsOnAFlickSnapsAndRemoves()
        {
            using (GameBoot boot = new GameBoot())
            {
                for (int i = 0; i < 6; i++)
                {
                    // Six bronze players give the scroller the six cards it starts with.
                    boot.Game.DoTransform(TransformApi.__DebugCreateBronzePlayer);
                }
                GameStateProxy user = boot.Game.GetGameStateProxy(TeamType.User);
                UpgradeTests.WaitFor(Scenes.PlayMode);
                ScreenManager.Instance.ShowScreen<UIScreen_Upgrade>("Default_In", "Default_Out", screen =>
                    screen.Setup(new UIScreen_Upgrade.SetupParams { ScreenType = UpgradeScreenType.Train, PlayerId = user.userTeam.lineup.players[0] }));
                UpgradeTests.WaitFor(Scenes.Upgrade);
                CardScroller scroller = UpgradeTests.Find<CardScroller>("Root_Upgrade/CardScroller");

                // Entries 180 wide, 20 apart; the first sits on the anchor.
                List<float> xs = scroller.DisplayedItems.Select(e => e.GetComponent<RectTransform>().anchoredPosition.x).OrderBy(x => x).ToList();
                Assert.Equal(200f, xs[1] - xs[0], 3);
                Assert.Equal(0f, HighlightOffset(scroller), 3);

                scroller.ScrollToIndex(3, true);
                Assert.Equal(3, scroller.HighlightedIndex);
                Assert.Equal(0f, HighlightOffset(scroller), 3);

                // A quick short flick to the left steps to the next card.
                Drag(scroller, -50f, 1);
                // A -50 drag is far short of the 200 spacing, yet done in a single frame it must
                // still move the highlight from 3 to 4.
                Assert.Equal(4, scroller.HighlightedIndex);

                // A slow long drag to the right settles on the nearest card, on the anchor.
                GameBoot.Step(60);
                // Sixty frames first let the flick settle; +230 over 20 frames is 1.15 card
                // spacings, so the nearest card is one back, index 3, and 120 frames let it settle
                // on the anchor within 0.1.
                Drag(scroller, 230f, 20);
                GameBoot.Step(120);
                Assert.Equal(3, scroller.HighlightedIndex);
                Assert.Equal(0f, HighlightOffset(scroller), 1);

                // Removing the card at 1, before the highlighted 3, drops the count from 6 to 5
                // and shifts the highlight index down to 2, keeping the same card.
                scroller.RemoveCard(scroller.GetItemList()[1]);
                Assert.Equal(5, scroller.GetItemList().Count);
                Assert.Equal(2, scroller.HighlightedIndex);

                // Removing a card after the highlighted one keeps the highlight and its place.
                scroller.ScrollToIndex(2, true);
                scroller.RemoveCard(scroller.GetItemList()[4]);
                Assert.Equal(2, scroller.HighlightedIndex);

                scroller.ScrollToIndex(0, true);
                // With the first card highlighted, removing the next one must leave index 0
                // highlighted and, after 60 frames, still on the anchor.
                scroller.RemoveCard(scroller.GetItemList()[1]);
                GameBoot.Step(60);
                Assert.Equal(0, scroller.HighlightedIndex);
                Assert.Equal(0f, HighlightOffset(scroller), 1);
            }
        }

        [Fact]
        public void RewardRowsArePooledPerLayout()
        {
            using (GameBoot boot = new GameBoot())
            {
                // A ladder reward from the shipped tuning supplies a real item for both model
                // entries, each on prefab 0.
                LadderReward ladder = boot.Game.tuning.tournament.TournamentDict["daily_cup"].Snapshot.PlaceRewards["2-10"];
                List<ScrollerViewModelItem<GeneralRewardBase>> model = new List<ScrollerViewModelItem<GeneralRewardBase>>();
                for (int i = 0; i < 2; i++)
                {
                    model.Add(new ScrollerViewModelItem<GeneralRewardBase> { Item = new TournamentReward("Daily Cup", ladder), PrefabIndex = 0 });
                }
                GameObject row = Resources.Load<GameObject>("UI/RewardRowOneCard");
                GeneralRewardScrollerDataSource<GeneralRewardBase> source = new GeneralRewardScrollerDataSource<GeneralRewardBase>(new[] { 1 }, model, new[] { row }, null);

                ScrollItemBehavior first = source.GetItem(0);
                first.ItemActive = true;
                // While the only row for this layout is active, asking for a second item yields
                // null rather than a new row.
                Assert.Null(source.GetItem(1));
                first.ItemActive = false;
                // Once released, the same row object comes back for item 1 and is rebound to
                // model[1]'s reward.
                Assert.Same(first, source.GetItem(1));
                Assert.Same(model[1].Item, first.GetComponent<ScrollerItemViewModel<GeneralRewardBase>>().Model);
            }
        }

        [Fact]
        public void CharacterSelectionScrollerMovesByDragWheelAndIndex()
        {
            // The scroller is instantiated from a built prefab, so no game boot is needed; five
            // item copies are its entries.
            GeneralScroller scroller = Object.Instantiate(CharacterSelectionScrollerPrefab.Build());
            CharacterSelectionScrollItemBehavior itemPrefab = CharacterSelectionScrollerPrefab.BuildItem();
            List<CharacterSelectionScrollItemBehavior> items = Enumerable.Range(0, 5).Select(i => Object.Instantiate(itemPrefab)).ToList();
            int highlighted = 0;
            // highlighted counts OnItemHighlighted events, and moving from 0 to 2 is expected to
            // raise two.
            scroller.OnItemHighlighted.AddListener(() => highlighted++);
            scroller.DataSource = new GeneralScrollerDataSource(items.Cast<GeneralScrollItemBehavior>());
            scroller.UpdateItems();
            Assert.Same(items[0].gameObject, scroller.SelectedObject);
            Assert.Equal(100f, scroller.DragThreshold);

            // Under one step the items lean toward the next marker; past two steps the list moves two.
            scroller.OnBeginDrag(Pointer(0f, 0f));
            scroller.OnDrag(Pointer(0f, -30f));
            Assert.Equal(-30f, items[0].transform.localPosition.y, 3);
            // 250 is two and a half times the DragThreshold of 100, so on release the selection is
            // expected to move two entries.
            scroller.OnDrag(Pointer(0f, -250f));
            scroller.OnEndDrag(Pointer(0f, -250f));
            Assert.Equal(2, scroller.SelectedIndex);
            Assert.Same(items[2].gameObject, scroller.SelectedObject);
            Assert.Equal(2, highlighted);

            // Index 10 is past the last of five entries, so it is clamped to 4, and item 0 is
            // expected to be hidden.
            scroller.ScrollToIndex(10);
            Assert.Equal(4, scroller.SelectedIndex);
            Assert.False(items[0].gameObject.activeSelf);

            // One frame of the wheel at -0.1 must move the selection back one entry, to 3; the
            // axis is then reset so later frames read no wheel.
            Host.SetAxis("Mouse ScrollWheel", -0.1f);
            GameBoot.Step();
            Host.SetAxis("Mouse ScrollWheel", 0f);
            Assert.Equal(3, scroller.SelectedIndex);
            // No GameBoot owns this scroller, so the test destroys it itself.
            Object.Destroy(scroller.gameObject);
        }
    }
}
