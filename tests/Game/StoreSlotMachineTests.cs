/*
 * Tests drive the store's energy slot machine: buying the big energy bundle opens the slot screen,
 * a pull spins the reels, and the win counter counts up to the bundle's amount before the store
 * comes back on its own. Landed reads the amount under each reel's stopped slot, and Win reads the
 * counter, both by path in the screen's transform tree. Each test runs inside a using block on
 * StoreKit.Boot, so the booted game is disposed even when an assert fails.
 */
using System.Collections.Generic;
using System.Linq;
using SportsData;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The slot machine that pays out an energy bundle bought in the store.
    /// </summary>
    public class StoreSlotMachineTests
    {
        /// <summary>
        /// The values the reels stopped on (reel 1 slot 0, reel 2 slot 3, reel 3 slot 2).
        /// </summary>
        private static int[] Landed(UIScreen_SlotMachine screen)
        {
            // Each path names the slot a reel rests on; its Energy0/Amount text is parsed with
            // int.Parse, so a blank or non-numeric amount throws FormatException instead of
            // failing an assert.
            return new[] { "Reel1/Slot0", "Reel2/Slot3", "Reel3/Slot2" }
                .Select(slot => int.Parse(screen.transform.Find(slot).GetComponentInChildren<EnergySlotRewardView>().transform.Find("Energy0/Amount").GetComponent<TMPro.TextMeshProUGUI>().text))
                .ToArray();
        }

        private static string Win(UIScreen_SlotMachine screen)
        {
            // The counter is zero-padded to three digits, which is why the tests wait for "040"
            // and "120" rather than "40".
            return StoreKit.Find<TMPro.TextMeshProUGUI>(screen, "WinAmount").text;
        }

        [Fact]
        public void AnEnergyBundleIsPaidOutOnTheReelsInFivesCountedUpAndTheStoreComesBack()
        {
            using (StoreKit.Boot())
            {
                UIScreen_Store store = StoreKit.OpenStore(StoreIAPTabType.Energy);
                StoreKit.Click(store, "StoreGameEnergyBigBundle(Clone)");
                Assert.Equal(20, StoreKit.Balance(CurrencyType.Premium));
                Assert.Equal(Scenes.SlotMachine, StoreKit.Current);

                UIScreen_SlotMachine slots = ScreenManager.Instance.GetScreen<UIScreen_SlotMachine>();
                StoreKit.Click(slots, "Pull");
                // The counter rises over several frames, so the test steps the game until it reads
                // 040 instead of checking once.
                Assert.True(GameBoot.StepUntil(() => Win(slots) == "040", 10, 0.05f));
                int[] landed = Landed(slots);
                Assert.Equal(40, landed.Sum());
                // Forty split over three reels in steps of five, for example 15 + 20 + 5; a reel
                // on a non-multiple of five fails here.
                Assert.All(landed, value => Assert.Equal(0, value % 5));

                // No click is made here: the slot screen hands back to the store by itself, and
                // the energy scroller is still the shown tab.
                Assert.True(GameBoot.StepUntil(() => StoreKit.Current == Scenes.Store, 10, 0.05f));
                Assert.True(StoreKit.Find<Transform>(store, "Scroller_Energy").gameObject.activeSelf);
            }
        }

        [Fact]
        public void AHundredOrMoreIsAJackpotWithEveryReelOnZero()
        {
            using (StoreKit.Boot())
            {
                // 120 is at least a hundred, so this reward is expected to end as a jackpot with
                // every reel on zero while the counter shows the full 120.
                GeneralReward reward = new GeneralReward { Energy = new Dictionary<EnergyType, int> { { EnergyType.GameEnergy, 120 } } };
                // The screen is shown directly with a reward and tab, skipping the store purchase;
                // Settle lets the transition finish before PlaySlots is called.
                ScreenManager.Instance.ShowScreen<UIScreen_SlotMachine>("Default_In", "Default_Out", screen => screen.Setup(new UIScreen_SlotMachine.SetupParams(reward, StoreIAPTabType.Energy)));
                StoreKit.Settle();
                UIScreen_SlotMachine slots = ScreenManager.Instance.GetScreen<UIScreen_SlotMachine>();
                slots.PlaySlots();
                Assert.True(GameBoot.StepUntil(() => Win(slots) == "120", 10, 0.05f));
                Assert.Equal(new[] { 0, 0, 0 }, Landed(slots));
            }
        }
    }
}
