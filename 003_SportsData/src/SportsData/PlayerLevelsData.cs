/*
 * Holds player-level, player-appearance and store data, and reads each record from JSON with
 * hand-written streaming readers over a Newtonsoft JsonReader. Each ReadJson walks its object one
 * property at a time. It passes each known property to a typed reader: a nested ReadJson, a
 * JsonDeserializer helper, or a small delegate that builds a nested list or dictionary. Unknown
 * properties are skipped, and reading stops at the object's closing brace. The WriteJson methods
 * emit the same property names in a fixed order through the serializer. PlayerLevelsData also
 * answers level, rank and required-XP queries, which need its dictionaries to have been loaded
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using dortelor.tech;
using System.Reflection;

using stringObjectDictionary = System.Collections.Generic.IDictionary<string, object>;

using SportsData;

namespace SportsData
{
    /// <summary>
    /// Json.NET sends reading and writing of this type through the named converter instead of its
    /// default member-based handling.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(PlayerLevelsDataConverter))]
    public class PlayerLevelsData
    {
        /// <summary>
        /// Keyed by eGrowthCurveType. Each curve maps a level number to the XP needed to reach that
        /// level, as GetLevel and GetRequiredXpForLevel read it.
        /// </summary>
        public GrowthCurveDict GrowthCurves;
        /// <summary>
        /// Keyed by ItemRank. GetRankForLevel compares these int values against a level number, not
        /// an XP amount, and always reads the Bronze entry.
        /// </summary>
        public EvoBonusXpTransferDict EvoBonusXpTransfer;
        public BonusesDict Bonuses;
        public XpTransferDict XpTransfer;

        public PlayerLevelsData() { }
        public PlayerLevelsData(GrowthCurveDict growthCurve, EvoBonusXpTransferDict evoBonus, BonusesDict bonuses, XpTransferDict xpTransfer)
        {
            this.GrowthCurves = growthCurve;
            this.XpTransfer = xpTransfer;
            this.EvoBonusXpTransfer = evoBonus;
            this.Bonuses = bonuses;
        } 

        /// <summary>
        /// Expects the reader to sit on the object's StartObject (or just before its first
        /// property). Each Read advances one token. A property name selects the matching dictionary
        /// reader, which consumes that property's value. Reading ends at the first EndObject seen
        /// at this loop's level. Fields whose property is absent from the JSON stay null.
        /// </summary>
        public static PlayerLevelsData ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            PlayerLevelsData result = new PlayerLevelsData();
            while (reader.Read())
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    // For a PropertyName token, reader.Value holds the property's name, so the
                    // switch is a plain exact, case-sensitive string match.
                    switch (reader.Value.ToString())
                    {
                        case "GrowthCurves":
                            result.GrowthCurves = GrowthCurveDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "EvoBonusXpTransfer":
                            result.EvoBonusXpTransfer = EvoBonusXpTransferDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "Bonuses":
                            result.Bonuses = BonusesDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "XpTransfer":
                            result.XpTransfer = XpTransferDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        default:
                            // Skip on a PropertyName token moves past the property's whole value,
                            // including any nested object or array. Unknown keys are therefore
                            // ignored without desynchronising the loop.
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    // Returning here leaves the reader on this object's EndObject, which the
                    // caller's next Read steps past.
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// A null value becomes JSON null. Otherwise the four fields are written under the same
        /// names ReadJson switches on, so the output can be read back by ReadJson.
        /// </summary>
        public static void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            // The cast throws InvalidCastException if anything other than a PlayerLevelsData is
            // passed in.
            PlayerLevelsData jsonWriter = (PlayerLevelsData)value;
            writer.WriteStartObject();
            writer.WritePropertyName("GrowthCurves");
            serializer.Serialize(writer, jsonWriter.GrowthCurves);
            writer.WritePropertyName("EvoBonusXpTransfer");
            serializer.Serialize(writer, jsonWriter.EvoBonusXpTransfer);
            writer.WritePropertyName("Bonuses");
            serializer.Serialize(writer, jsonWriter.Bonuses);
            writer.WritePropertyName("XpTransfer");
            serializer.Serialize(writer, jsonWriter.XpTransfer);
            writer.WriteEndObject();
        }



       /// <summary>
       /// Counts how many consecutive levels, starting at level 1, have a threshold at or below xp.
       /// Example with a curve of {1:0, 2:100, 3:250} and xp 150: targets 1 and 2 pass, target 3
       /// fails, so the result is 2. With xp 1000, target 4 is missing, so the result is 3. If xp
       /// is below the level-1 threshold, or the curve has no key 1, the result is 0.
       /// </summary>
       public int GetLevel(eGrowthCurveType curveType, double xp)
        {
            int level = 0;

            // The Count bound caps the number of iterations. Counting stops at the first level key
            // missing from the curve, so a gap in the keys ends the walk even if later levels
            // exist.
            for (; level <= this.GrowthCurves[curveType].Count; level++)
            {
                int target = level + 1;
                if (this.GrowthCurves[curveType].ContainsKey(target))
                {
                    if (xp >= this.GrowthCurves[curveType][target])
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                // Reached only when the target level is not in the curve, meaning xp has passed
                // every contiguous level defined.
                break;
            }

            return level;
        }

        /// <summary>
        /// Returns the rank whose value is the largest one not above level, provided it is higher
        /// than Bronze's value. If no such entry exists, it returns Bronze, even for a level below
        /// Bronze's own value. Example with {Bronze:1, Silver:10, Gold:20} and level 15: Silver
        /// qualifies, Gold is above 15, so the result is Silver.
        /// </summary>
        public ItemRank GetRankForLevel(int level)
        {
            ItemRank rank = ItemRank.Bronze;
            // The Bronze entry is read directly, so the dictionary must contain it. Its value is
            // the floor that any other rank must strictly exceed.
            int curXP = this.EvoBonusXpTransfer[ItemRank.Bronze];

            foreach (System.Collections.Generic.KeyValuePair<ItemRank, int> pair in this.EvoBonusXpTransfer)
            {
                // This is a running maximum. A pair replaces the current pick only if its value is
                // strictly higher and still within level, so the result does not depend on
                // iteration order. With equal values, the first one seen wins.
                if (pair.Value > curXP && pair.Value <= level)
                {
                    rank = pair.Key;
                    curXP = pair.Value;
                }
            }

            return rank;
        }

        /// <summary>
        /// Looks up the exact threshold for one level. Unlike GetLevel, it does not require the
        /// earlier levels to exist.
        /// </summary>
        public double GetRequiredXpForLevel(eGrowthCurveType curveType, int level)
        {
            if (this.GrowthCurves[curveType].ContainsKey(level))
            {
                return this.GrowthCurves[curveType][level];
            }
            else
            {
                // For a level not in the curve, double.MaxValue acts as a threshold that ordinary
                // xp values stay below, so callers can compare without a separate missing-level
                // check.
                return double.MaxValue;
            }
        }
    }

   



    /// <summary>
    /// With OptIn, Json.NET serializes only members marked JsonProperty.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class PlayerMeshAssetBundleData
    {
        /// <summary>
        /// The only serialized member. It holds the raw JSON object per model name, private but
        /// still read and written because of the attribute.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        Newtonsoft.Json.Linq.JObject _byModelNameText = new Newtonsoft.Json.Linq.JObject();
        /// <summary>
        /// Cache for the wrapper built from _byModelNameText. It stays null until ByModelName is
        /// first read.
        /// </summary>
        LazyJObjectText<AssetBundleInfoPlatformDict> _byModelName = null;
        /// <summary>
        /// Builds the wrapper once, on first access, from whatever JObject the field holds at that
        /// moment. Later reads return the same instance.
        /// </summary>
        public LazyJObjectText<AssetBundleInfoPlatformDict> ByModelName { get { if (_byModelName == null) _byModelName = new LazyJObjectText<AssetBundleInfoPlatformDict>(this._byModelNameText); return _byModelName; } }
    }
}


namespace SportsData
{
    /// <summary>
    /// The name fields use NameRegion and the colour fields use AppearanceRegion, the same enum
    /// types that key PlayerRegionsData's name and colour tables. One template therefore selects
    /// which of those tables apply.
    /// </summary>
    public class AppearanceTemplate
    {
        public NameRegion LastName;
        public NameRegion FirstName;
        public AppearanceRegion SkinColour;
        public AppearanceRegion HairColour;
        public AppearanceRegion EyeColour;

        /// <summary>
        /// Same property-loop scheme as PlayerLevelsData.ReadJson, with each field read as a single
        /// value through JsonDeserializer.DeserializeValue. PlayerRegionsData.ReadJson passes this
        /// method as the per-value reader for RegionMap.
        /// </summary>
        public static AppearanceTemplate ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            AppearanceTemplate result = new AppearanceTemplate();
            while (reader.Read())
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "LastName":
                            result.LastName = JsonDeserializer.DeserializeValue<NameRegion>(reader);
                            break;
                        case "FirstName":
                            result.FirstName = JsonDeserializer.DeserializeValue<NameRegion>(reader);
                            break;
                        case "SkinColour":
                            result.SkinColour = JsonDeserializer.DeserializeValue<AppearanceRegion>(reader);
                            break;
                        case "HairColour":
                            result.HairColour = JsonDeserializer.DeserializeValue<AppearanceRegion>(reader);
                            break;
                        case "EyeColour":
                            result.EyeColour = JsonDeserializer.DeserializeValue<AppearanceRegion>(reader);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the five fields under the same names ReadJson recognises, in declaration order. A
        /// null value becomes JSON null.
        /// </summary>
        public static void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            AppearanceTemplate jsonWriter = (AppearanceTemplate)value;
            writer.WriteStartObject();
            writer.WritePropertyName("LastName");
            serializer.Serialize(writer, jsonWriter.LastName);
            writer.WritePropertyName("FirstName");
            serializer.Serialize(writer, jsonWriter.FirstName);
            writer.WritePropertyName("SkinColour");
            serializer.Serialize(writer, jsonWriter.SkinColour);
            writer.WritePropertyName("HairColour");
            serializer.Serialize(writer, jsonWriter.HairColour);
            writer.WritePropertyName("EyeColour");
            serializer.Serialize(writer, jsonWriter.EyeColour);
            writer.WriteEndObject();
        }
    }
}


namespace SportsData
{
    /// <summary>
    /// Json.NET uses PlayerRegionsDataConverter, declared below, which forwards to this class's
    /// static ReadJson and WriteJson.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(PlayerRegionsDataConverter))]
    public class PlayerRegionsData
    {
        /// <summary>
        /// SortedDictionary keeps keys in comparer order, not in the order they appeared in the
        /// JSON.
        /// </summary>
        public SortedDictionary<Country, int> Countries;
        public Dictionary<Country, AppearanceTemplate> RegionMap;
        public Dictionary<NameRegion, List<string>> LastNameRegions;
        public Dictionary<Gender, SortedDictionary<NameRegion, List<string>>> FirstNameRegions;
        public Dictionary<AppearanceRegion, SortedDictionary<SkinColour, int>> SkinColourRegions;
        public Dictionary<AppearanceRegion, SortedDictionary<HairColour, int>> HairColourRegions;
        public Dictionary<AppearanceRegion, SortedDictionary<EyeColour, int>> EyeColourRegions;
        public SortedDictionary<SkinColour, List<byte>> SkinColours;
        public SortedDictionary<HairColour, List<byte>> HairColours;
        public SortedDictionary<EyeColour, List<byte>> EyeColours;
        /// <summary>
        /// Keyed by PlayerRole. Each inner sorted dictionary maps an int to an int count.
        /// </summary>
        public Dictionary<PlayerRole, SortedDictionary<int, int>> NumberDistributions;

        /// <summary>
        /// Uses the same property loop as the other readers. The nesting of each field's generic
        /// type is mirrored by the reader passed to DeserializeDictionaryType. Null is passed where
        /// values are plain ints, so each value needs no sub-reader. A delegate is passed where
        /// each value is itself a list, dictionary or template.
        /// </summary>
        public static PlayerRegionsData ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            PlayerRegionsData result = new PlayerRegionsData();
            while (reader.Read())
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "Countries":
                            result.Countries = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<Country, int>, Country, int>(reader, objectType, existingValue, serializer, null);
                            break;
                        case "RegionMap":
                            // Each value of RegionMap is a whole AppearanceTemplate object, read
                            // by that class's static ReadJson.
                            result.RegionMap = JsonDeserializer.DeserializeDictionaryType<Dictionary<Country, AppearanceTemplate>, Country, AppearanceTemplate>(reader, objectType, existingValue, serializer, AppearanceTemplate.ReadJson);
                            break;
                        case "LastNameRegions":
                            // All case sections of a switch share one scope for local variables.
                            // That is why each delegate has its own name even where two bodies are
                            // identical, as listDS and listI are.
                            JsonDeserializer.InstantiateMethod listDS = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeList<string>(r, o, e, s, null);
                            };
                            result.LastNameRegions = JsonDeserializer.DeserializeDictionaryType<Dictionary<NameRegion, List<string>>, NameRegion, List<string>>(reader, objectType, existingValue, serializer, listDS);
                            break;
                        case "FirstNameRegions":
                            JsonDeserializer.InstantiateMethod listI = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeList<string>(r, o, e, s, null);
                            };
                            // Reading is two levels deep. The outer call reads the Gender keys,
                            // dictDS builds the inner NameRegion-keyed sorted dictionary for each
                            // one, and listI builds each inner string list.
                            JsonDeserializer.InstantiateMethod dictDS = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<NameRegion, List<string>>, NameRegion, List<string>>(r, o, e, s, listI);
                            };
                            result.FirstNameRegions = JsonDeserializer.DeserializeDictionaryType<Dictionary<Gender, SortedDictionary<NameRegion, List<string>>>, Gender, SortedDictionary<NameRegion, List<string>>>(reader, objectType, existingValue, serializer, dictDS);
                            break;
                        case "SkinColourRegions":
                            // This delegate and the next two differ only in the colour enum used
                            // for the inner sorted dictionary's keys.
                            JsonDeserializer.InstantiateMethod dictI1 = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<SkinColour, int>, SkinColour, int>(r, o, e, s, null);
                            };
                            result.SkinColourRegions = JsonDeserializer.DeserializeDictionaryType<Dictionary<AppearanceRegion, SortedDictionary<SkinColour, int>>, AppearanceRegion, SortedDictionary<SkinColour, int>>(reader, objectType, existingValue, serializer, dictI1);
                            break;
                        case "HairColourRegions":
                            JsonDeserializer.InstantiateMethod dictI2 = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<HairColour, int>, HairColour, int>(r, o, e, s, null);
                            };
                            result.HairColourRegions = JsonDeserializer.DeserializeDictionaryType<Dictionary<AppearanceRegion, SortedDictionary<HairColour, int>>, AppearanceRegion, SortedDictionary<HairColour, int>>(reader, objectType, existingValue, serializer, dictI2);
                            break;
                        case "EyeColourRegions":
                            JsonDeserializer.InstantiateMethod dictI3 = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<EyeColour, int>, EyeColour, int>(r, o, e, s, null);
                            };
                            result.EyeColourRegions = JsonDeserializer.DeserializeDictionaryType<Dictionary<AppearanceRegion, SortedDictionary<EyeColour, int>>, AppearanceRegion, SortedDictionary<EyeColour, int>>(reader, objectType, existingValue, serializer, dictI3);
                            break;
                        case "SkinColours":
                            // The colour tables map each colour enum to a list of bytes, read one
                            // list per key.
                            JsonDeserializer.InstantiateMethod listB1 = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeList<byte>(r, o, e, s, null);
                            };
                            result.SkinColours = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<SkinColour, List<byte>>, SkinColour, List<byte>>(reader, objectType, existingValue, serializer, listB1);
                            break;
                        case "HairColours":
                            JsonDeserializer.InstantiateMethod listB2 = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeList<byte>(r, o, e, s, null);
                            };
                            result.HairColours = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<HairColour, List<byte>>, HairColour, List<byte>>(reader, objectType, existingValue, serializer, listB2);
                            break;
                        case "EyeColours":
                            JsonDeserializer.InstantiateMethod listB3 = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeList<byte>(r, o, e, s, null);
                            };
                            result.EyeColours = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<EyeColour, List<byte>>, EyeColour, List<byte>>(reader, objectType, existingValue, serializer, listB3);
                            break;
                        case "NumberDistributions":
                            JsonDeserializer.InstantiateMethod dictI4 = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<int, int>, int, int>(r, o, e, s, null);
                            };
                            result.NumberDistributions = JsonDeserializer.DeserializeDictionaryType<Dictionary<PlayerRole, SortedDictionary<int, int>>, PlayerRole, SortedDictionary<int, int>>(reader, objectType, existingValue, serializer, dictI4);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes all eleven fields under the names ReadJson switches on, so a written object can
        /// be read back through the converter. A null value becomes JSON null.
        /// </summary>
        public static void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            PlayerRegionsData jsonWriter = (PlayerRegionsData)value;
            writer.WriteStartObject();
            writer.WritePropertyName("Countries");
            serializer.Serialize(writer, jsonWriter.Countries);
            writer.WritePropertyName("RegionMap");
            serializer.Serialize(writer, jsonWriter.RegionMap);
            writer.WritePropertyName("LastNameRegions");
            serializer.Serialize(writer, jsonWriter.LastNameRegions);
            writer.WritePropertyName("FirstNameRegions");
            serializer.Serialize(writer, jsonWriter.FirstNameRegions);
            writer.WritePropertyName("SkinColourRegions");
            serializer.Serialize(writer, jsonWriter.SkinColourRegions);
            writer.WritePropertyName("HairColourRegions");
            serializer.Serialize(writer, jsonWriter.HairColourRegions);
            writer.WritePropertyName("EyeColourRegions");
            serializer.Serialize(writer, jsonWriter.EyeColourRegions);
            writer.WritePropertyName("SkinColours");
            serializer.Serialize(writer, jsonWriter.SkinColours);
            writer.WritePropertyName("HairColours");
            serializer.Serialize(writer, jsonWriter.HairColours);
            writer.WritePropertyName("EyeColours");
            serializer.Serialize(writer, jsonWriter.EyeColours);
            writer.WritePropertyName("NumberDistributions");
            serializer.Serialize(writer, jsonWriter.NumberDistributions);
            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// Forwards Json.NET's converter calls to PlayerRegionsData's static methods.
    /// </summary>
    public class PlayerRegionsDataConverter : Newtonsoft.Json.JsonConverter
    {
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            PlayerRegionsData.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // A JSON null returns null before the static reader runs, so that reader is only
            // started on an actual object.
            if (reader.TokenType == Newtonsoft.Json.JsonToken.Null)
                return null;
            return PlayerRegionsData.ReadJson(reader, objectType, existingValue, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            // IsAssignableFrom also accepts types derived from PlayerRegionsData.
            return typeof(PlayerRegionsData).IsAssignableFrom(objectType);
        }
    }
}


namespace SportsData
{
    using JsonKeyValue = KeyValueList<string, object>;

    /// <summary>
    /// With OptIn, only the five fields marked JsonProperty are written by Json.NET.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class IAPStoreItem
    {
        [Newtonsoft.Json.JsonProperty]
        public CurrencyDict Currency;
        [Newtonsoft.Json.JsonProperty]
        public LadderReward Reward;
        [Newtonsoft.Json.JsonProperty]
        public IAPStoreItemType Type;
        [Newtonsoft.Json.JsonProperty]
        public float KochavaPrice;
        [Newtonsoft.Json.JsonProperty]
        public string Notice;
        /// <summary>
        /// Atlas and Image have no JsonProperty, so Json.NET does not write them, and ReadJson
        /// below never sets them either.
        /// </summary>
        public string Atlas;
        public string Image;

        /// <summary>
        /// Uses the same property loop as the other readers. The float price and the enum Type are
        /// read as single values, and Currency is read through CurrencyDict's own reader.
        /// </summary>
        public static IAPStoreItem ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            IAPStoreItem result = new IAPStoreItem();
            while (reader.Read())
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "Reward":
                            result.Reward = JsonDeserializer.DeserializeValue<LadderReward>(reader);
                            break;
                        case "Currency":
                            result.Currency = CurrencyDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "Type":
                            result.Type = JsonDeserializer.DeserializeValue<IAPStoreItemType>(reader);
                            break;
                        case "KochavaPrice":
                            result.KochavaPrice = JsonDeserializer.DeserializeValue<float>(reader);
                            break;
                        // The JSON key Badge fills the Notice field. No key named Notice is
                        // recognised here.
                        case "Badge":
                            result.Notice = JsonDeserializer.DeserializeValue<string>(reader);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The string keys are kept in comparer order, and each value is built by
    /// IAPStoreItem.ReadJson.
    /// </summary>
    public class IAPStoreItemDict : SortedDictionary<string, IAPStoreItem>
    {
        public static IAPStoreItemDict ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            return JsonDeserializer.DeserializeDictionaryType<IAPStoreItemDict, string, IAPStoreItem>(reader, objectType, existingValue, serializer, IAPStoreItem.ReadJson);
        }
    }

    public class IAPStoreData
    {
        /// <summary>
        /// A separate list of item strings, stored in the order they appear in the JSON, unlike the
        /// sorted map below.
        /// </summary>
        public List<string> ItemsOrder;
        public SortedDictionary<string, string> IdToItemNameMap;

        /// <summary>
        /// Reads the ordered list and the sorted id-to-name map. Any other property is skipped.
        /// </summary>
        public static IAPStoreData ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            IAPStoreData result = new IAPStoreData();
            while (reader.Read())
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "ItemsOrder":
                            result.ItemsOrder = JsonDeserializer.DeserializeList<string>(reader, objectType, existingValue, serializer, null);
                            break;
                        case "IdToItemNameMap":
                            result.IdToItemNameMap = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, string>, string, string>(reader, objectType, existingValue, serializer, null);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reverse lookup by linear scan over the map's values. If two ids share a name, the first
        /// in key order is returned. IdToItemNameMap must be loaded before the call, because
        /// foreach over a null map throws NullReferenceException.
        /// </summary>
        public string ItemNameToId(string itemName)
        {
            foreach (KeyValuePair<string, string> pair in IdToItemNameMap)
            {
                if (pair.Value == itemName)
                    return pair.Key;
            }
            // An empty string signals that no id has this name, so callers need not handle null.
            return string.Empty;
        }
    }

    public class StoreItem
    {
        public CurrencyDict Price;

        /// <summary>
        /// Reads only Price. Every other property is skipped.
        /// </summary>
        public static StoreItem ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            StoreItem result = new StoreItem();
            while (reader.Read())
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "Price":
                            result.Price = CurrencyDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
            return result;
        }
    }
    public class StoreItemDict : SortedDictionary<string, StoreItem>
    {
        public static StoreItemDict ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Each value is built by StoreItem.ReadJson, with keys kept in sorted order.
            return JsonDeserializer.DeserializeDictionaryType<StoreItemDict, string, StoreItem>(reader, objectType, existingValue, serializer, StoreItem.ReadJson);
        }
    }

    public class StoreData
    {
        public List<string> ItemsOrder;
        public StoreItemDict StoreItems;

        /// <summary>
        /// Reads the item order list and the item dictionary. Any other property is skipped.
        /// </summary>
        public static StoreData ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            StoreData result = new StoreData();
            while (reader.Read())
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "ItemsOrder":
                            result.ItemsOrder = JsonDeserializer.DeserializeList<string>(reader, objectType, existingValue, serializer, null);
                            break;
                        case "StoreItems":
                            result.StoreItems = StoreItemDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Adds energy-reward fields to StoreItem. Price is inherited, but it is filled by this class's
    /// own reader.
    /// </summary>
    public class EnergyStoreItem : StoreItem
    {
        public string ItemId;
        public LadderReward EnergyReward;
        public bool JackpotItem;
        public bool UseVideo;
        public string Title;
        public string Description;
        public string Notice;

        /// <summary>
        /// A separate static reader, not an override. StoreItem.ReadJson returns a plain StoreItem,
        /// so this method reads Price itself along with the added fields. ItemId is never set here.
        /// </summary>
        public static EnergyStoreItem ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            EnergyStoreItem result = new EnergyStoreItem();
            while (reader.Read())
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "Price":
                            result.Price = CurrencyDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "EnergyReward":
                            result.EnergyReward = JsonDeserializer.DeserializeValue<LadderReward>(reader);
                            break;
                        case "JackpotItem":
                            result.JackpotItem = JsonDeserializer.DeserializeValue<bool>(reader);
                            break;
                        case "UseVideo":
                            result.UseVideo = JsonDeserializer.DeserializeValue<bool>(reader);
                            break;
                        case "Title":
                            result.Title = JsonDeserializer.DeserializeValue<string>(reader);
                            break;
                        case "Description":
                            result.Description = JsonDeserializer.DeserializeValue<string>(reader);
                            break;
                        // As in IAPStoreItem, the JSON key Badge fills Notice.
                        case "Badge":
                            result.Notice = JsonDeserializer.DeserializeValue<string>(reader);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }

                }
                else if (reader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
            return result;
        }
    }

    public class EnergyStoreData
    {
        public List<string> ItemsOrder;
        public SortedDictionary<string, EnergyStoreItem> EnergyStoreItems;

        /// <summary>
        /// Reads the item order list and the energy item map. Any other property is skipped.
        /// </summary>
        public static EnergyStoreData ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            EnergyStoreData result = new EnergyStoreData();
            while (reader.Read())
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "ItemsOrder":
                            result.ItemsOrder = JsonDeserializer.DeserializeList<string>(reader, objectType, existingValue, serializer, null);
                            break;
                        case "EnergyStoreItems":
                            // Each value is built by EnergyStoreItem.ReadJson, so Price and the
                            // energy fields are read together.
                            result.EnergyStoreItems = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, EnergyStoreItem>, string, EnergyStoreItem>(reader, objectType, existingValue, serializer, EnergyStoreItem.ReadJson);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
            return result;
        }
    }
}
