/*
 * Reads a JSON object whose property names are weather setting names and whose values are objects
 * carrying a Weighting. The result is a list of name and weight pairs, kept in the order they
 * appear.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData
{
    public class WeatherSettingsReader
    {
        public struct WeatherSetting
        {
            public string Name;
            public int Weighting;
        }

        public List<WeatherSetting> Settings = new List<WeatherSetting>();

        public static WeatherSettingsReader ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var retValue = new WeatherSettingsReader();
            // This extra Read steps from the property name in front of the object onto its
            // StartObject, so the loop's first Read lands on the first setting name. Callers must
            // therefore start on that property name.
            reader.Read();
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }

                // For {"A": {"Weighting": 3}} this entry gets Name "A" and Weighting 3. A setting
                // without Weighting keeps 0, and a repeated name adds a second entry.
                var setting = new WeatherSetting();
                setting.Name = reader.Value.ToString();
                while (reader.Read())
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        switch(reader.Value.ToString())
                        {
                            case "Weighting":
                                setting.Weighting = JsonDeserializer.DeserializeValue<int>(reader);
                                break;
                            default:
                                reader.Skip();
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                retValue.Settings.Add(setting);
            }

            return retValue;
        }
    }
}
