/*
 * Sums the resale value of the cards listed in the sell request. Each player or boost is looked up
 * in the game state to get its rank, and that rank selects a value from GrindCardValue for the
 * card's type.
 */
using dortelor.tech;
using SportsData.Util;

namespace SportsData
{
    public static class Inventory
    {
        public static CurrencyDict GetResalePriceOfCards(ApiParams apiParams, GameStateData gameState, TransformApi.SellCardParams inParams)
        {
            bool failed = false;
            CurrencyDict cost = new CurrencyDict();
            // Each entry maps a card id to its item type, and the type chooses which lookup gives
            // the rank.
            foreach (var item in inParams.cardsToSellDict)
            {
                if(item.Value == InventoryItemType.Player) //its a player
                {
                    ItemRank cardRank = gameState.GetTransformPlayerData(apiParams, item.Key).rank;
                    var typeFrom = apiParams.tuning.prices.GrindCardValue[item.Value];
                    cost.AddCurrency(typeFrom[cardRank]);
                }
                else if(item.Value == InventoryItemType.Boost) // its a boost
                {
                    ItemRank cardRank = gameState.GetTransformBoostData(apiParams, item.Key).ItemRank;
                    var typeFrom = apiParams.tuning.prices.GrindCardValue[item.Value];
                    cost.AddCurrency(typeFrom[cardRank]);
                }
                else
                {
                    Debug.Log("unimplemnted item type : " + item.Key);
                    // The loop keeps going after an unknown type, but the flag marks the whole
                    // request as failed.
                    failed = true;
                }
            }

            // A single unsupported item empties the whole result. For example, two players and one
            // unknown item return an empty dictionary, not the players' value.
            if (failed) cost.Clear();


            return cost;
        }


    }
}
