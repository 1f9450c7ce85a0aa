/*
 * Applies a named energy change to the user's energy of one type. The change name selects a
 * refill, a single-point increment or a single-point decrement. Any other name is only logged and
 * leaves the state unchanged.
 */
using System;

using dortelor.tech;

using SportsData.Util;

namespace SportsData
{
    public static class Energy
    {
		public static void ProvisionEnergy(ApiParams apiParams, GameStateData gameState, EnergyType type, string energyChangeType)
        {
            // The lookup is deferred in a lambda, so user data is fetched only when the change
            // name matches a handled case.
            Func<EnergyData> getEnergyDataByType = () =>
            {
                return gameState.GetDocument<UserData>(apiParams).GetEnergyByType(type);
            };

            switch (energyChangeType)
            {
                // Three different change names share the same refill behaviour.
                case "GameEnergy_Refill":
                case "EventEnergy_Refill":
				case "EnergyRefill":
                    {
                        // Sets the level to max. For example, 3 remaining with a max of 10 gives 10.
                        getEnergyDataByType().RefillEnergy(gameState._id, apiParams);
                        break;
                    }
				case "EnergyIncrement":
				{
					// Increment and decrement always move the level by exactly 1, stamped with the
					// time that ApiParams captured at construction.
					getEnergyDataByType().IncrementEnergyLevel(gameState._id, apiParams, 1, apiParams.time);
                    break;
                }
				case "EnergyDecrement":
				{
					getEnergyDataByType().DecrementEnergyLevel(gameState._id, apiParams, 1, apiParams.time);
                    break;
                }
                default:
                    {
                        Debug.Log("No implemenation yet for Energy Change Type: " + energyChangeType);
                        break;
                    }
            }
        }
    }
}
