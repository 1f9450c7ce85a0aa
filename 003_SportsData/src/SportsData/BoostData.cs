/*
 * Holds boost templates keyed by id and builds separate instances from them. CreateBoostInstance
 * deep-copies the template at Boosts[id], records that key as TemplateId and gives the copy its
 * own document id, so edits to an instance leave the stored template unchanged. BoostData adds XP,
 * rank, cost and template id to the inventory item base.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

using dortelor.tech;
using SportsData;

namespace SportsData
{
    public class BoostDataDict : hhDictionary<string, BoostData>
    {
        public BoostDataDict():base() { }
    } 

    [JsonObject(MemberSerialization.OptIn)]
    public class BoostDatabase
    {
        [JsonProperty]
        BoostDataDict Boosts { get; set; }

        public bool ContainsKey(string id)
        {
            return Boosts.ContainsKey(id);
        }

        public BoostData CreateBoostInstance(ApiParams apiParams, string id)
        {
            // Boosts[id] is indexed with no ContainsKey check of its own.
            var boostTemplate = Boosts[id];
            var result = DeepCopy.Copy<BoostData>(boostTemplate);
            result.TemplateId = id;

            // Without apiParams no id can be generated, so the instance gets the fixed id "DUMMY".
            if (apiParams != null)
            {
				result._id = apiParams.CreateDocId<BoostData>(result);
            }
            else
            {
                result._id = "DUMMY";
            }
            return result;
        }

        public List<string> GetDBKeys()
        {
            // The keys are copied into a new list, so callers can change it without touching
            // Boosts.
            List<string> result = new List<string>();
            foreach (string key in Boosts.Keys)
            {
                result.Add(key);
            }
            return result;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class BoostData : InventoryItemData
    {
        public BoostData() : base(InventoryItemType.Boost) {}

        [JsonProperty]
        public int XP { get; internal set; }

        [JsonProperty]
        public ItemRank ItemRank { get; internal set; }

        [JsonProperty]
        public CurrencyDict Cost { get; internal set; }

        [JsonProperty]
        public string TemplateId { get; internal set; }
    }
}
