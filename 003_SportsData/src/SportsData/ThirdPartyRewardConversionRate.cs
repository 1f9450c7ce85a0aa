// ThirdPartyRewardConversionRate.cs
//
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using dortelor.tech;

namespace SportsData
{
    public class ThirdPartyRewardConversionRate : SortedDictionary<string, float>    //"product id", unity currency conversion rate
    {
        /// <summary>
        /// Reads one JSON object of product id to float rate entries into a new instance through
        /// the shared dictionary reader, with no per-value method; entries are kept sorted by
        /// product id.
        /// </summary>
        public static ThirdPartyRewardConversionRate ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JsonDeserializer.DeserializeDictionaryType<ThirdPartyRewardConversionRate, string, float>(reader, objectType, existingValue, serializer);
        }
    }
}
