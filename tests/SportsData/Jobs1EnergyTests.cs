/*
 * Exercises game and event energy: how a drained bar recharges over time, and how refills, store
 * items, level refills and provisioning change the level and the cap. Emptied drains energy at
 * SportsDataFixture.Start, and GameEnergy reads the level at a chosen time. Each test therefore
 * fixes the clock and reads energy as of that moment. Costs show in the Premium balance, which
 * starts at 50.
 */
using System;
using SportsData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Energy: recharge over time and the ways to buy or refill it. GameEnergy recharges 1 every
    /// 600 s up to 10; a refill costs 20 Premium.
    /// </summary>
    public class Jobs1EnergyTests
    {
        private static CurrentEnergyData GameEnergy(SportsDataFixture f, DateTime at)
        {
            // Energy is computed from the stored state and the given ticks, so any moment can be
            // read without running a transform.
            return f.Proxy.user.GetEnergyByType(EnergyType.GameEnergy).GetCurrentEnergyData(f.Params.tuning, at.Ticks);
        }

        private static SportsDataFixture Emptied()
        {
            var f = new SportsDataFixture();
            // Clearing at Start makes Start the zero point that the recharge times below count
            // from.
            SportsDataFixture.At(SportsDataFixture.Start, () => f.Do(TransformApi.__DebugClearEnergy));
            return f;
        }

        [Fact]
        public void EnergyRechargesOverTimeAndStopsAtTheMax()
        {
            var f = Emptied();
            CurrentEnergyData later = GameEnergy(f, SportsDataFixture.Start.AddMinutes(25));
            // At 25 minutes, recharges have landed at 10 and 20 minutes, giving 2, and the next is
            // due at 30, 5 minutes away.
            Assert.Equal(2, later.energyLevel);
            Assert.Equal(TimeSpan.FromMinutes(5), later.timeUntilNextRecharge);
            // Eight more are needed to reach 10: 5 minutes to the next one and 7 more at 10
            // minutes each, 75 minutes in all.
            Assert.Equal(TimeSpan.FromMinutes(5 + 7 * 10), later.timeUntilFullRecharge);

            CurrentEnergyData full = GameEnergy(f, SportsDataFixture.Start.AddHours(10));
            Assert.Equal(10, full.energyLevel);
            Assert.True(full.IsLevelFull());
            // Ten hours is well past the 100 minutes a full recharge takes, so the level stays
            // capped at 10.
            Assert.Equal(TimeSpan.Zero, full.timeUntilFullRecharge);
        }

        [Fact]
        public void PurchaseEnergyRefillsForItsPriceAndRefusesWithoutFunds()
        {
            var f = Emptied();
            var refill = new TransformApi.PurchaseEnergyParams { energyChangeType = "GameEnergy_Refill", type = EnergyType.GameEnergy };
            DateTime t = SportsDataFixture.Start.AddMinutes(25);
            bool bought = false;
            SportsDataFixture.At(t, () => bought = f.Do(TransformApi.PurchaseEnergy, refill));
            Assert.True(bought);
            // One refill costs 20 of the 50 Premium, leaving 30.
            Assert.Equal(30, f.Balance(CurrencyType.Premium));
            // A refill tops up the 2 recharged by then to the max, adding no full bar on top.
            Assert.Equal(10, GameEnergy(f, t).energyLevel);

            // A second refill leaves 10 Premium, short of the 20 the next one needs.
            SportsDataFixture.At(t, () => f.Do(TransformApi.PurchaseEnergy, refill));
            string before = Jobs1StoreTests.Docs(f);
            SportsDataFixture.At(t, () => bought = f.Do(TransformApi.PurchaseEnergy, refill));
            Assert.False(bought);
            // The refused purchase returns false and changes no document.
            Assert.Equal(before, Jobs1StoreTests.Docs(f));
        }

        [Fact]
        public void PurchaseEnergyStoreItemGrantsItsRewardAndRefusesWithoutFunds()
        {
            var f = Emptied();
            DateTime t = SportsDataFixture.Start;
            SportsDataFixture.At(t, () => f.Do(TransformApi.PurchaseEnergyStoreItem, new TransformApi.PurchaseEnergyStoreItemParams { storeItemId = "energy_small" }));
            Assert.Equal(5, GameEnergy(f, t).energyLevel);
            // The small pack adds 5 energy for 10 Premium.
            Assert.Equal(40, f.Balance(CurrencyType.Premium));

            SportsDataFixture.At(t, () => f.Do(TransformApi.PurchaseEnergyStoreItem, new TransformApi.PurchaseEnergyStoreItemParams { storeItemId = "energy_cap" }));
            Assert.Equal(0, f.Balance(CurrencyType.Premium));
            Assert.Equal(12, GameEnergy(f, t).maxEnergyLevel);
            // The cap item spends the last 40 Premium, raising the max to 12 and the level from 5
            // to 7.
            Assert.Equal(7, GameEnergy(f, t).energyLevel);

            // Unlike PurchaseEnergy, this purchase throws once Premium runs out, and the level
            // stays at 7.
            Assert.Throws<InvalidTransformationException>(() => SportsDataFixture.At(t, () =>
                f.Do(TransformApi.PurchaseEnergyStoreItem, new TransformApi.PurchaseEnergyStoreItemParams { storeItemId = "energy_small" })));
            Assert.Equal(7, GameEnergy(f, t).energyLevel);
        }

        [Fact]
        public void LevelRefillAndProvisionEnergyIncrementDecrement()
        {
            var f = Emptied();
            DateTime t = SportsDataFixture.Start;
            SportsDataFixture.At(t, () => f.Do(TransformApi.LevelRefillEnergy));
            Assert.Equal(10, GameEnergy(f, t).energyLevel);

            Energy.ProvisionEnergy(f.Params, f.State, EnergyType.EventEnergy, "EnergyIncrement");
            Energy.ProvisionEnergy(f.Params, f.State, EnergyType.GameEnergy, "EnergyDecrement");
            // The decrement takes one from the full 10; the increment goes to event energy, which
            // starts empty.
            Assert.Equal(9, GameEnergy(f, t).energyLevel);
            Assert.Equal(1, f.Proxy.user.GetEnergyByType(EnergyType.EventEnergy).GetCurrentEnergyData(f.Params.tuning, t.Ticks).energyLevel);
        }
    }
}
