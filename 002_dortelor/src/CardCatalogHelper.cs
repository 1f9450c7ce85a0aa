/*
 * Counts the player cards the player has collected, across every country and every card set. It
 * asserts that the GameStateManager manager is ready, then fetches the player's game state. It
 * walks every value of SportsData.Country and every card set the player database lists for that
 * country. For each pair it asks GetCardCollectedDisplayText for the owned count and adds that
 * count to the total. With no countries or no card sets, the result is 0.
 */
using System;
using UnityEngine;


public static class CardCatalogHelper
{
    static public int GetNumOfCollectedCards()
    {
        // Debug.Assert only checks in builds where Unity assertions are compiled in; elsewhere
        // Instance is read even if the manager is not initialized.
        Debug.Assert(dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Initialized);
        var gsm = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance;

        var player = gsm.GetGameStateProxy(SportsData.TeamType.Player);

        int totalCard = 0;
        // check collection status of player Cards
        foreach (SportsData.Country country in Enum.GetValues(typeof(SportsData.Country)))
        {
            // For each player sets
            var playerCardSets = gsm.tuning.playerdb.GetCardSetsForCountry(country);
            for (int i = 0; i < playerCardSets.Count; i++)
            {
                var playerCardSetId = playerCardSets[i];

                // For each country's cardSet, check collection status
                var playerIdsDictionary = gsm.tuning.playerdb
                                    .GroupPlayerTemplateIdsByCountry(player.collection.GetItems())[country][playerCardSetId];

                // get display text
                int playerHaveCount;
                int playercardTotalCount;
                // The owned count for this country and set comes back through the first out
                // parameter and is added to the running total.
                gsm.tuning.playerdb.GetCardCollectedDisplayText(player, country, playerCardSetId,
                                    out playerHaveCount, out playercardTotalCount);
                
                totalCard += playerHaveCount;
            }
           
        }
        return totalCard;
    }

} // end of class
