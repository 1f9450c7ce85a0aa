/*
 * Describes collection groups as a list of CollectionGroupData entries. Each entry holds a parent
 * group name, the player ids in the group and a reward, and Newtonsoft serializes only those three
 * opt-in fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

using dortelor.tech;

namespace SportsData
{
    public class CollectionData : List<CollectionGroupData> { }

    [JsonObject(MemberSerialization.OptIn)]
    public class CollectionGroupData
    {
        [JsonProperty]
        internal string                 parentGroup;

        [JsonProperty]
        internal List<string>           players;

        [JsonProperty]
        internal GeneralReward          reward;

        public CollectionGroupData()
        {
            // The parameterless constructor gives an empty parent group and an empty player list,
            // but leaves reward null.
            this.parentGroup            = string.Empty;
            this.players                = new List<string>();
        }

        public CollectionGroupData(string parentGroup, List<string> players)
        {
            this.parentGroup            = parentGroup;
            // Keeps the caller's list itself, so later changes to that list show through Players.
            this.players                = players;
        }

        public string ParentGroup
        {
            get { return this.parentGroup; }
            set { this.parentGroup = value; }
        }

        public GeneralReward GeneralReward
        {
            get { return this.reward; }
            set { this.reward = value; }
        }

        public List<string> Players { get { return this.players; } }
    }
}
