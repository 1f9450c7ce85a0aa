/*
 * Infographic screens looked up by string in ScreenInfographicImageDict. Image, Title and
 * ButtonLocKey must be present and non-null in the JSON or deserialization fails; the two message
 * keys may be left out.
 */
using UnityEngine;
using Newtonsoft.Json;

using dortelor.tech;
using SportsData;

namespace SportsData {
    public class ScreenInfographicData {

        [JsonProperty(Required = Required.Always)]
        public string Image;

        [JsonProperty(Required = Required.Always)]
        public string Title;

        public string TopMessageLocKey;

        public string BottomMessageLocKey;

        [JsonProperty(Required = Required.Always)]
        public string ButtonLocKey;

    }

    public class ScreenInfographicTuningData {
        public hhDictionary<string, ScreenInfographicData> ScreenInfographicImageDict; // Infographic screens dictionary 
        public string LocCategory;
    }

}
