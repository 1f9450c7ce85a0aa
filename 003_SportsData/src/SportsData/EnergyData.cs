/*
 * Models an energy meter that regenerates without a background timer. It stores the last level, a
 * base time tick and a max bonus, and computes the current level on demand from elapsed time and
 * the tuning's recharge interval and amount. Each mutation first resolves the current level
 * through GetCurrentEnergyData, then writes the new level or base time and raises the static
 * change event. CurrentEnergyData is the immutable snapshot that the calculation returns.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

namespace SportsData
{
	/// <summary>
	/// Its energyBaseTime holds the recomputed base time, which DecrementEnergyLevel writes back
	/// into the stored state.
	/// </summary>
	public struct CurrentEnergyData
	{
		public readonly int energyLevel;
		public readonly int maxEnergyLevel;
		public readonly long energyBaseTime;
		public readonly TimeSpan timeUntilNextRecharge;
		public readonly TimeSpan timeUntilFullRecharge;
		
		public CurrentEnergyData(int energyLevel, int maxEnergyLevel, long energyBaseTime, TimeSpan timeUntilNextRecharge, TimeSpan timeUntilFullRecharge)
		{
			this.energyLevel = energyLevel;
			this.maxEnergyLevel = maxEnergyLevel;
			this.energyBaseTime = energyBaseTime;
			this.timeUntilNextRecharge = timeUntilNextRecharge;
			this.timeUntilFullRecharge = timeUntilFullRecharge;
		}
		
		public bool IsLevelFull()
		{
			// Uses >=, so a level pushed above the max also counts as full.
			return energyLevel >= maxEnergyLevel;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class EnergyData
	{
		/// <summary>
		/// These serialized fields are the persisted state; the private properties below only wrap
		/// them.
		/// </summary>
		[JsonProperty]
		int _energyLevel_EnergyLevelVerification;
		
		[JsonProperty]
		long _energyBaseTime_ServerTimeVerficiation;

		[JsonProperty]
		int _energyMaxBonus_EnergyMaxBonusVerification;
		
		/// <summary>
		/// Not marked JsonProperty under opt-in serialization, so it is not written to JSON.
		/// </summary>
		public EnergyType type;
		
		
		/// <summary>
		/// Listeners receive the id, the energy type, the old level and the new level.
		/// </summary>
		internal static event Action<string, EnergyType, int, int> onEnergyLevelChanged;
		
		// client cannot define values, this method is just to force server to check current values against new transaction
		private int energyLevel {
			get { return _energyLevel_EnergyLevelVerification; }
			set {_energyLevel_EnergyLevelVerification = value ; }
		}
		
		private long energyBaseTime {
			get { return _energyBaseTime_ServerTimeVerficiation; }
			set { _energyBaseTime_ServerTimeVerficiation = value; }
		}
		
		private int energyMaxBonus {
			get { return _energyMaxBonus_EnergyMaxBonusVerification; }
			set { _energyMaxBonus_EnergyMaxBonusVerification = value; }
		}

		/// <summary>
		/// Compares against the regenerated level at currentTicks, not the stored one; a cost equal
		/// to the level passes.
		/// </summary>
		public static bool CheckSufficientEnergy(GameStateProxy gameState, EnergyType type, int cost, long currentTicks)
		{
			var energyData = gameState.GetDocument<UserData>().GetEnergyByType(type);
			var currentEnergyData = energyData.GetCurrentEnergyData(gameState.tuning, currentTicks);
			return currentEnergyData.energyLevel >= cost;
		}
		
		/// <summary>
		/// The tuning maximum for this type plus the accumulated bonus from IncrementMaxEnergy.
		/// </summary>
		public int GetEnergyMaxValue(ITuningData tuningData)
		{
			var energyTuningData = tuningData.prices.GetEnergyByType(type);
			// Should never be less than 0
			return energyTuningData.EnergyMax + energyMaxBonus;
		}
		
		public CurrentEnergyData GetCurrentEnergyData(ITuningData tuningData, long nowTicks )
		{
			var energyTuningData = tuningData.prices.GetEnergyByType(type);
			// 100-nanoseconds
			long elapsedTicksSinceCalc = nowTicks - energyBaseTime;
			var elapsedTimeSinceCalc = new TimeSpan( elapsedTicksSinceCalc );
			// Whole elapsed seconds, integer-divided by the recharge interval. For example, 1000 s
			// elapsed with a 300 s interval gives 3 recharges.
			int numberOfRechargeEvents = (int)elapsedTimeSinceCalc.TotalSeconds / energyTuningData.EnergyRechargeTimeInSeconds; // Number of recharge events passed
			int energyLevel = this.energyLevel; // Start with energy level lastsaved
			
			// Update Energy level 
			int maxEnergy = energyTuningData.EnergyMax + energyMaxBonus ;
			// Recharge applies only below max, so a level already above max is kept, not clamped
			// down.
			if ( energyLevel < maxEnergy) {
				// Update energyLevel with recharge
				energyLevel += numberOfRechargeEvents * energyTuningData.EnergyRechargeAmount;
				// For example, level 8 with max 10, 3 recharges and an amount of 1 gives 11, which
				// is capped at 10.
				if (energyLevel > maxEnergy) {
					energyLevel = maxEnergy;
				}
	
			}
			
			long newBaseTime = this.energyBaseTime;
			// The base moves forward only by whole intervals, at 10,000,000 ticks per second, so
			// partial progress carries over. With 1000 s elapsed and a 300 s interval, the base
			// advances 900 s and 100 s carries forward.
			newBaseTime += numberOfRechargeEvents * energyTuningData.EnergyRechargeTimeInSeconds * 10000000L;
			
			// no more energy regenerates if the max has been reached so reset the base time
			if (energyLevel >= maxEnergy ) {
				// Once at max, the base resets to now, so time spent full does not bank recharges
				// for later.
				newBaseTime = nowTicks;
			}
			
			// Next Recharge Event
			long nextRegenEvent = newBaseTime + energyTuningData.EnergyRechargeTimeInSeconds * 10000000L;
			// For example, a base 100 s in the past with a 300 s interval puts the next recharge
			// 200 s away.
			long timeUntilNextRechargeTicks = nextRegenEvent - nowTicks ;
			TimeSpan timeUntilNextRecharge = new TimeSpan(timeUntilNextRechargeTicks);
			
			// How Long Until Full Recharge
			long timeUntilFullRechargeTicks = timeUntilNextRechargeTicks + (maxEnergy - Math.Min(energyLevel+1, maxEnergy)) * energyTuningData.EnergyRechargeTimeInSeconds * 10000000L ;

			// if it's full, then with a time of 0 simple...
			if ( energyLevel >= maxEnergy )
			{
				timeUntilFullRechargeTicks = 0;
			}

			TimeSpan timeUntilFullRecharge = new TimeSpan(timeUntilFullRechargeTicks);

			
			CurrentEnergyData calculatedData = new CurrentEnergyData(energyLevel, maxEnergy, newBaseTime, timeUntilNextRecharge, timeUntilFullRecharge);
			return calculatedData;
		}
		
		internal void DecrementEnergyLevel(string id, ApiParams apiParams, int amount, long currentTicks )
		{	
			// resolve current energy level
			var currentEnergyData = GetCurrentEnergyData(apiParams.tuning, currentTicks);
			energyBaseTime = currentEnergyData.energyBaseTime;
			int oldLevel = currentEnergyData.energyLevel;
			energyLevel = currentEnergyData.energyLevel - amount;
			// Throws when the amount exceeds the resolved level; for example, level 3 minus 5
			// gives -2.
			if ( energyLevel < 0 ) {
				throw new Exception( "EnergyData::DecrementEnergyLevel - energyLevel negative: " + energyLevel );
			}
            EnergyLevelChanged(id, oldLevel, energyLevel);
		}

		/// <summary>
		/// The event reports the resolved current level as the old level and that level plus the
		/// amount as the new level.
		/// </summary>
		internal void IncrementEnergyLevel(string id, ApiParams apiParams, int amount, long currentTicks )
		{
			// resolve current energy level
			var currentEnergyData = GetCurrentEnergyData(apiParams.tuning, currentTicks);
            int oldLevel = currentEnergyData.energyLevel;
			energyLevel += amount;
            EnergyLevelChanged(id, oldLevel, oldLevel + amount);
        }

		internal void IncrementMaxEnergy(string id, ApiParams apiParams, int amount, long currentTicks )
		{	
			// resolve current energy level
			var currentEnergyData = GetCurrentEnergyData(apiParams.tuning, currentTicks);
			// The bonus grows first, then the level rises by the same amount at apiParams.time.
			energyMaxBonus += amount;
			IncrementEnergyLevel(id, apiParams, amount, (long)apiParams.time);
		}

		internal void SetEnergyLevel(string id, ApiParams apiParams, int energyLevel, long currentTicks)
		{
			// resolve current energy level
			var currentEnergyData = GetCurrentEnergyData(apiParams.tuning, currentTicks);
			int oldLevel = currentEnergyData.energyLevel;
			// Sets the level directly and resets the base time to currentTicks, restarting the
			// recharge clock.
			this.energyLevel = energyLevel;
			this.energyBaseTime = currentTicks;
            EnergyLevelChanged(id, oldLevel, this.energyLevel);
		}
		
		internal void RefillEnergy(string id, ApiParams apiParams)
		{
			// Fills to the tuning max plus the bonus at apiParams.time.
			SetEnergyLevel(id, apiParams, GetEnergyMaxValue(apiParams.tuning), (long)apiParams.time);
		}

        private void EnergyLevelChanged(string id, int previousEnergyLevel, int newEnergyLevel)
        {
            // The event is raised only when there is at least one subscriber.
            if (onEnergyLevelChanged != null) {
                onEnergyLevelChanged(id, type, previousEnergyLevel, newEnergyLevel);
            }
        }
	}
}
