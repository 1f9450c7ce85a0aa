/*
 * Serialized purchase history with records and redeemed bonus counts in sorted, string-keyed
 * dictionaries; any record at all counts as a purchase.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PurchaseHistoryData : Document
    {
        [JsonProperty]
        public SortedDictionary<string, List<string>> purchaseRecords = new SortedDictionary<string, List<string>>();
        [JsonProperty]
        public SortedDictionary<string, int> purchaseBonusesRedeemed = new SortedDictionary<string, int>();

        public bool HasPurchased()
        {
            return purchaseRecords.Count > 0;
        }


    }
}
