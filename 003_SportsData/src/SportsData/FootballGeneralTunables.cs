/*
 * Builds the general football tuning object from JSON by walking the token stream one property at
 * a time. Recognised values go into public fields and any other property is skipped. The nested
 * TargetTuning and WeatherSettings sections are handed to TargetTunables.ReadJson and
 * WeatherSettingsReader.ReadJson with the reader still on their property name. Each of those
 * returns after consuming its own object, so this loop continues with the next sibling. Values
 * absent from the JSON keep their defaults: zero for numbers, null for arrays, dictionaries and
 * sections.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData
{
    public class FootballGeneralTunables
    {
        public float FieldMaxX;
        public float FieldMaxZ;
        public float AttemptTimeOutTime;
        public int CardBattleWinBonus;

        public Dictionary<DifficultyLevel, List<int>> DifficultyLevelRanges;

        public TargetTunables TargetTuning;

        public float SwipeTimeOutTime;
        public float[] BallHandQBOffset;
        public float[] BallHandCarryOffset;
        public float[] BallHandCarryRot;

        public Dictionary<DifficultyLevel, int> SkillGameScores;
        public int SkillGameAttempts;
        public int SkillGamePartialScore;
        public int[] SkillGameStarThreshold;

        public WeatherSettingsReader WeatherSettings;

        /// <summary>
        /// The reader can start on this object's StartObject or on the property name before it,
        /// because any token that is neither a property name nor an EndObject falls through the
        /// loop untouched. If the stream ends before an EndObject, Read returns false and the
        /// partly filled object is returned.
        /// </summary>
        public static FootballGeneralTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var retValue = new FootballGeneralTunables();
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    // Names match case-sensitively, so "fieldMaxX" falls to the default branch. A
                    // name that appears twice overwrites the earlier value.
                    switch (reader.Value.ToString())
                    {
                        case "FieldMaxX":
                            retValue.FieldMaxX = JsonDeserializer.DeserializeValue<float>(reader);
                            break;

                        case "FieldMaxZ":
                            retValue.FieldMaxZ = JsonDeserializer.DeserializeValue<float>(reader);
                            break;

                        case "AttemptTimeOutTime":
                            retValue.AttemptTimeOutTime = JsonDeserializer.DeserializeValue<float>(reader);
                            break;

                        case "CardBattleWinBonus":
                            retValue.CardBattleWinBonus = JsonDeserializer.DeserializeValue<int>(reader);
                            break;

                        case "DifficultyLevelRanges":
                            retValue.DifficultyLevelRanges =
                                JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, List<int>>, DifficultyLevel, List<int>>(reader, objectType, existingValue, serializer);
                            break;

                        case "TargetTuning":
                            // The reader is still on the "TargetTuning" property name here. The
                            // nested reader returns on that section's own EndObject, so that token
                            // never reaches the EndObject check of this loop.
                            retValue.TargetTuning = TargetTunables.ReadJson(reader, objectType, existingValue, serializer); 
                            break;

                        case "SwipeTimeOutTime":
                            retValue.SwipeTimeOutTime = JsonDeserializer.DeserializeValue<float>(reader);
                            break;

                        case "BallHandQBOffset":
                            // The three BallHand arrays take their length from the JSON lists.
                            // Nothing here checks how many elements arrive.
                            retValue.BallHandQBOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;

                        case "BallHandCarryOffset":
                            retValue.BallHandCarryOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;

                        case "BallHandCarryRot":
                            retValue.BallHandCarryRot = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;

                        case "SkillGameScores":
                            retValue.SkillGameScores =
                                JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, int>, DifficultyLevel, int>(reader, objectType, existingValue, serializer);
                            break;

                        case "SkillGameAttempts":
                            retValue.SkillGameAttempts = JsonDeserializer.DeserializeValue<int>(reader);
                            break;

                        case "SkillGamePartialScore":
                            retValue.SkillGamePartialScore = JsonDeserializer.DeserializeValue<int>(reader);
                            break;

                        case "SkillGameStarThreshold":
                            retValue.SkillGameStarThreshold = JsonDeserializer.DeserializeList<int>(reader, objectType, existingValue, serializer).ToArray();
                            break;

                        case "WeatherSettings":
                            // WeatherSettingsReader.ReadJson expects to start on this property
                            // name, which is where the switch leaves the reader.
                            retValue.WeatherSettings = WeatherSettingsReader.ReadJson(reader, objectType, existingValue, serializer);
                            break;

                        default:
                            // Skip on a property name passes over that property's whole value,
                            // nested objects and arrays included. This way an unknown key cannot
                            // leave an inner EndObject behind to end this loop early.
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    // This EndObject is taken as the end of this object, because each property
                    // value has already been consumed by the branch that handled it.
                    break;
                }
            }

            return retValue;
        }
    }
}
