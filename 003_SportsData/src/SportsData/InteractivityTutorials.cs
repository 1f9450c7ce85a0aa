/*
 * Holds match flow tutorials keyed by string; with opt-in JSON, only MatchFlows is serialized.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class InteractivityTutorials
    {
        [JsonProperty]
        public Dictionary<string, MatchFlowTutorial> MatchFlows { get; set; }
    }
}
