/*
 * Holds a completion reward per Country, filled from JSON through the single opted-in private
 * field, and extracts the one template card ID a country's reward grants.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SportsData
{
    // generic
    [JsonObject( MemberSerialization.OptIn )]
    public class CardCatalogData
    {
        [JsonProperty]
        Dictionary<Country, GeneralReward> completionReward;

        #region Constructors

        public CardCatalogData()
        {
            completionReward = new Dictionary<Country, GeneralReward>();
        }

        #endregion Constructors

        public GeneralReward GetCompletionReward( Country key )
        {
            // The Dictionary indexer throws KeyNotFoundException for a country that has no entry;
            // there is no fallback here.
            return completionReward[key];
        }

        /// <summary>
        /// A null reward or a null TemplateCardIDs list gives String.Empty. A list with exactly one
        /// ID returns that ID, and any other count, zero included, throws
        /// InvalidTransformationException.
        /// </summary>
        public string GetTemplateCardRewardID( Country country )
        {
            GeneralReward reward = GetCompletionReward( country );
            if ( reward != null && reward.TemplateCardIDs != null )
            {
                if ( reward.TemplateCardIDs.Count != 1 )
                {
                    throw new InvalidTransformationException( "Invalid count for template card id reward!" );
                }
                return reward.TemplateCardIDs[0];
            }
            else
            {
                return String.Empty;
            }
        }
    }
}
