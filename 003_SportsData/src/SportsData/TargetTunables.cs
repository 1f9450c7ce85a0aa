/*
 * Reads the target tuning section from JSON into probabilities, scales, per-rank target counts and
 * several dictionaries keyed by enums or strings. ReadJson loops over property names, sends each
 * known name to a typed JsonDeserializer helper, skips unknown ones and stops at the object's
 * EndObject. Two properties are dictionaries whose values are themselves dictionaries. For those,
 * ReadJson also passes a delegate that reads one inner dictionary.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData
{
    /// <summary>
    /// Each public field has a case of the same name in ReadJson. A field whose name is absent from
    /// the JSON stays zero or null.
    /// </summary>
    public class TargetTunables
    {
        public float ProbabilityOffset;
        public float ProbabilityOffsetThreshold;
        public float ExtraChanceToLandInBonusZone;
        public float MaxDisplayedProbability;
        public float MaxOffsetProbability;

        public float[] RelativeTargetScales;
        public Dictionary<ItemRank, int> NumberTargetsToUse;

        /// <summary>
        /// Both tier tables are keyed by plain strings rather than by an enum type like the other
        /// dictionaries here.
        /// </summary>
        public Dictionary<string, List<int>> DeltaTierDefinitions;
        public Dictionary<string, List<int>> TierToProbabilityDefinitions;

        public Dictionary<TargetTypes, float> TargetTypeBonusProbability;
        /// <summary>
        /// These are two-level tables: the outer key is an ItemRank, and each value is its own
        /// dictionary from CardProperties or TargetTypes to a float.
        /// </summary>
        public Dictionary<ItemRank, Dictionary<CardProperties, float>> TargetCardRankBonusProbability;
        public Dictionary<ItemRank, Dictionary<TargetTypes, float>> TargetCardRankPerTargetTypeBonusProbability;

        public float TargetSpinnerPauseOnResultTime;

        public Dictionary<TargetTypes, float> VisualSizeOfBonusSectionIncrease;

        /// <summary>
        /// When called from FootballGeneralTunables, the reader sits on the "TargetTuning" property
        /// name. The first Read then lands on StartObject, which the loop passes over because it is
        /// neither a property name nor an EndObject.
        /// </summary>
        public static TargetTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Fits the JsonDeserializer.InstantiateMethod signature and, when invoked, reads one
            // Dictionary<CardProperties, float> from the reader it is given. It is passed only for
            // TargetCardRankBonusProbability.
            JsonDeserializer.InstantiateMethod probabilityInstantiator = delegate(JsonReader r, Type o, object e, JsonSerializer s)
            {
                return JsonDeserializer.DeserializeDictionaryType<Dictionary<CardProperties, float>, CardProperties, float>(r, o, e, s); };
            // Same shape, but reads a Dictionary<TargetTypes, float>, and it is passed only for
            // TargetCardRankPerTargetTypeBonusProbability. Both delegates are created on every
            // call, even when the JSON holds neither property.
            JsonDeserializer.InstantiateMethod seedProbabilityInstantiator = delegate(JsonReader r, Type o, object e, JsonSerializer s)
            {
                return JsonDeserializer.DeserializeDictionaryType<Dictionary<TargetTypes, float>, TargetTypes, float>(r, o, e, s); };

            var retValue = new TargetTunables();
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    // Names are matched case-sensitively, and a repeated name replaces the earlier
                    // value.
                    switch (reader.Value.ToString())
                    {
                        case "VisualSizeOfBonusSectionIncrease":
                            retValue.VisualSizeOfBonusSectionIncrease = JsonDeserializer.DeserializeDictionaryType<Dictionary<TargetTypes, float>, TargetTypes, float>(
                                reader, objectType, existingValue, serializer);
                            break;

                        case "ProbabilityOffset":
                            retValue.ProbabilityOffset = JsonDeserializer.DeserializeValue<float>(reader);
                            break;

                        case "ProbabilityOffsetThreshold":
                            retValue.ProbabilityOffsetThreshold = JsonDeserializer.DeserializeValue<float>(reader);
                            break;

                        case "ExtraChanceToLandInBonusZone":
                            retValue.ExtraChanceToLandInBonusZone = JsonDeserializer.DeserializeValue<float>(reader);
                            break;

                        case "MaxDisplayedProbability":
                            retValue.MaxDisplayedProbability = JsonDeserializer.DeserializeValue<float>(reader);
                            break;

                        case "MaxOffsetProbability":
                            retValue.MaxOffsetProbability = JsonDeserializer.DeserializeValue<float>(reader);
                            break;

                        case "RelativeTargetScales":
                            retValue.RelativeTargetScales = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
                            break;

                        case "NumberTargetsToUse":
                            retValue.NumberTargetsToUse = JsonDeserializer.DeserializeDictionaryType<Dictionary<ItemRank, int>, ItemRank, int>(reader, objectType, existingValue, serializer);
                            break;

                        case "DeltaTierDefinitions":
                            retValue.DeltaTierDefinitions = JsonDeserializer.DeserializeDictionaryType<Dictionary<string, List<int>>, string, List<int>>(reader, objectType, existingValue, serializer);
                            break;

                        case "TierToProbabilityDefinitions":
                            retValue.TierToProbabilityDefinitions = JsonDeserializer.DeserializeDictionaryType<Dictionary<string, List<int>>, string, List<int>>(reader, objectType, existingValue, serializer);
                            break;

                        case "TargetTypeBonusProbability":
                            retValue.TargetTypeBonusProbability = JsonDeserializer.DeserializeDictionaryType<Dictionary<TargetTypes, float>, TargetTypes, float>(reader, objectType, existingValue, serializer);
                            break;

                        case "TargetCardRankBonusProbability":
                            // Unlike the flat dictionaries above, this call adds a fifth argument.
                            // That argument is the delegate reading a CardProperties-keyed float
                            // dictionary, matching the value type named in the third type
                            // argument.
                            retValue.TargetCardRankBonusProbability = JsonDeserializer.DeserializeDictionaryType<Dictionary<ItemRank, Dictionary<CardProperties, float>>, ItemRank,
                                Dictionary<CardProperties, float>>(reader, objectType, existingValue, serializer, probabilityInstantiator);
                            break;

                        case "TargetCardRankPerTargetTypeBonusProbability":
                            // Same pattern with seedProbabilityInstantiator, whose
                            // TargetTypes-keyed dictionary matches the third type argument here.
                            retValue.TargetCardRankPerTargetTypeBonusProbability = JsonDeserializer.DeserializeDictionaryType<Dictionary<ItemRank, Dictionary<TargetTypes, float>>,
                                ItemRank,
                                Dictionary<TargetTypes, float>>(reader, objectType, existingValue, serializer,
                                    seedProbabilityInstantiator);
                            break;

                        case "TargetSpinnerPauseOnResultTime":
                            retValue.TargetSpinnerPauseOnResultTime = JsonDeserializer.DeserializeValue<float>(reader);
                            break;

                        default:
                            // Skip passes over the whole value of an unknown property, nested
                            // parts included, so they cannot trigger the EndObject break below.
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    // Returning here leaves the reader on this object's EndObject, which lets the
                    // calling loop resume with the next property of the parent object.
                    break;
                }
            }

            return retValue;
        }
    }
}
