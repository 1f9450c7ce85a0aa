/*
 * Holds the prices and economy tuning (energy, stores, card packs, fusion and evolution costs,
 * reward conversions) and moves it to and from JSON with Newtonsoft. The hand-written readers
 * share one loop: advance the reader, switch on each property name, hand the value to a typed
 * reader, skip unknown keys, and stop at the object's EndObject. PricesData.ReadJson is the root
 * of that tree and calls nested readers such as EnergyTuningData.ReadJson and
 * CardPackStoreData.ReadJson for its sections. PricesDataConverter plugs the PricesData reader and
 * writer into a JsonSerializer, and the writer emits a fixed set of properties through that
 * serializer.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using dortelor.tech;

namespace SportsData
{
    /// <summary>
    /// Limits and recharge rules for one energy type; PricesData keeps one instance per EnergyType
    /// in its Energy dictionary.
    /// </summary>
    public class EnergyTuningData
    {
        /// <summary>
        /// These initializers are the values used when the JSON object omits a key, because
        /// ReadJson starts from a new instance and overwrites only the keys it finds. Example:
        /// {"EnergyMax": 5} yields EnergyMax 5, EnergyRechargeAmount 1 and
        /// EnergyRechargeTimeInSeconds 36000.
        /// </summary>
        public int EnergyMax = 10;
        public int EnergyRechargeAmount = 1;
        public int EnergyRechargeTimeInSeconds = 3600 * 10; //10 hours

        /// <summary>
        /// Called with the reader on the object's StartObject; the first Read moves to the first
        /// property name.
        /// </summary>
        public static EnergyTuningData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            EnergyTuningData res = new EnergyTuningData();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "EnergyMax":
                            res.EnergyMax = JsonDeserializer.DeserializeValue<int>(reader);
                            break;

                        case "EnergyRechargeAmount":
                            res.EnergyRechargeAmount = JsonDeserializer.DeserializeValue<int>(reader);
                            break;

                        case "EnergyRechargeTimeInSeconds":
                            res.EnergyRechargeTimeInSeconds = JsonDeserializer.DeserializeValue<int>(reader);
                            break;
                        default:
                            // Unknown keys are skipped with their whole value so a nested object's
                            // EndObject can't end this loop.
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                    break;
            }

            return res;
        }
    }

    /// <summary>
    /// IAP store contents keyed by IAPStoreItemType; SortedDictionary orders enum keys by their
    /// underlying numeric values, so iteration follows those values.
    /// </summary>
    public class IAPStoreDataDict : SortedDictionary<IAPStoreItemType, IAPStoreData>
    {      
        public static IAPStoreDataDict ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JsonDeserializer.DeserializeDictionaryType<IAPStoreDataDict, IAPStoreItemType, IAPStoreData>(reader, objectType, existingValue, serializer,
                                                                                                            IAPStoreData.ReadJson);
        }
    }

    /// <summary>
    /// One reward inside a purchase bonus; Amount and Value stay 0 and null unless set.
    /// </summary>
    public class BonusReward
    {
        public BonusRewardType BonusRewardType;
        public int Amount = 0;
        public string Value = null;
    }

    /// <summary>
    /// OptIn means Newtonsoft serializes only the members marked [JsonProperty].
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PurchaseBonus
    {
        [JsonProperty]
        public string Type;

        [JsonProperty] 
        public int MaxRedemptions = 0;

        [JsonProperty]
        public SortedDictionary<string, BonusReward> BonusRewards;    // <IAPStoreItemType.ToString(), BonusReward>

        [JsonProperty]
        public string PopupTextLocId;

        /// <summary>
        /// Name has no [JsonProperty], so under OptIn the serializer neither reads nor writes it
        /// and it can only be set from code.
        /// </summary>
        public string Name;
    }

    /// <summary>
    /// PricesData.ReadJson skips the "PurchaseBonuses" key, so that reader never fills an instance
    /// of this class.
    /// </summary>
    public class PurchaseBonuses
    {
        public List<string> ActiveBonuses;
        public SortedDictionary<string, PurchaseBonus> Bonuses;
    }

    /// <summary>
    /// Lets a JsonSerializer build RewardBundleTypes values through RewardBundleTypes.ReadJson.
    /// </summary>
    public class RewardBundleTypesConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null becomes a null reference before the custom reader runs; any other token
            // is passed on with the reader still on it.
            if (reader.TokenType == JsonToken.Null)
                return null;
            return RewardBundleTypes.ReadJson(reader, objectType, existingValue, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            // IsAssignableFrom also accepts classes derived from RewardBundleTypes.
            return typeof(RewardBundleTypes).IsAssignableFrom(objectType);
        }
    }

    public class RewardBundleTypes
    {
        public int ImageIndex;

        /// <summary>
        /// Unlike the other readers in this file, this one inspects the current token instead of
        /// calling Read first, so it must be called with the reader on the value itself. Only an
        /// object value produces an instance, with ImageIndex read and other keys skipped.
        /// </summary>
        public static RewardBundleTypes ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            RewardBundleTypes res = null;
            if (reader.TokenType == JsonToken.StartObject)
            {
                res = new RewardBundleTypes();

                while (reader.Read())
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        switch (reader.Value.ToString())
                        {
                            case "ImageIndex":
                                res.ImageIndex = JsonDeserializer.DeserializeValue<int>(reader);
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
            }
            else
            {
                // Do nothing, RewardBundleTypes is defined as a string. E.g. "SoftLaunchRegular": "Regular"
                // Deserialized as nothing, but we shouldn't default it to null
            }
             
            // For a string or any other non-object value nothing is consumed and null is returned,
            // leaving the reader on that value.
            return res;
        }
    }

    /// <summary>
    /// Root of the prices tuning; PricesDataConverter routes its JSON through ReadJson and
    /// WriteJson below.
    /// </summary>
    public class PricesData
    {
        /// <summary>
        /// Private but marked [JsonProperty]; it starts as an empty dictionary so GetEnergyByType
        /// has one to work on even without an "Energy" key in the JSON, and ReadJson replaces it
        /// with a new dictionary when the key is present.
        /// </summary>
        [JsonProperty]
        private Dictionary<EnergyType, EnergyTuningData> Energy = new Dictionary<EnergyType, EnergyTuningData>();

        public SortedDictionary<string, double> RevenueSplit;
        public CurrencyDict NewTeamCurrency;
        public double EnergyBaseTimeTolerance;

        public IAPStoreItemDict IAPStoreItems; // These two should live in one place
        public SortedDictionary<string, IAPStoreDataDict> IAPStores;

        public CardPackStoreData CardPackStore;
        public StoreData EnergyStore;
        public EnergyStoreData EnergyStoreImproved;

        public PricesData() { }

        /// <summary>
        /// Sets only EnergyBaseTimeTolerance; every other field keeps its default, and the
        /// reference fields other than Energy stay null.
        /// </summary>
        public PricesData(double t)
        {
            EnergyBaseTimeTolerance = t;
        }

        public SortedDictionary<ItemRank, CurrencyDict> PriceFusionCostPerRank;
        public int FusionEvolvedCostMultiplier;
        public SortedDictionary<ItemRank, CurrencyDict> PriceEvolutionCostPerRank;
        public SortedDictionary<string, ThirdPartyRewardConversionRate> ThirdPartyRewardConversionRates; //Key is the "currency type", and it contains a dictionary with 
        // Key is the product id string and the Value is the coversion factor.
        public SortedDictionary<InventoryItemType, SortedDictionary<ItemRank, CurrencyDict>> GrindCardValue;
        public SortedDictionary<EvoDropTypes, CurrencyDict> EvoCardValue;
        public SortedDictionary<string, List<string>> RewardedVideoProvidersPriority;
        public SortedDictionary<string, SortedDictionary<string, int>> RewardedVideoProvidersAmountOverrides;
        /// <summary>
        /// Looks up the tuning for one energy type through the getOrCreate extension on the private
        /// Energy dictionary.
        /// </summary>
        public EnergyTuningData GetEnergyByType(EnergyType type)
        {
            return Energy.getOrCreate(type);
        }
        public PurchaseBonuses PurchaseBonuses;

        /// <summary>
        /// Keyed by bundle type name and read by the generic dictionary reader without a per-value
        /// method.
        /// </summary>
        public Dictionary<string, RewardBundleTypes> RewardBundleTypes;

        /// <summary>
        /// Starts from a new PricesData, so any key absent from the JSON leaves its field at the
        /// default (null for objects and collections, 0 for numbers), while Energy stays an empty
        /// dictionary. Expects the reader on the StartObject.
        /// </summary>
        public static PricesData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            PricesData data = new PricesData();

            while (reader.Read()) {
                if (reader.TokenType == JsonToken.PropertyName) {
                    switch (reader.Value.ToString()) {
                        case "RevenueSplit":
                            data.RevenueSplit = JsonDeserializer.DeserializeDictionaryType
                                <SortedDictionary<string, double>, string, double> (reader, objectType, existingValue, serializer);
                            break;

                        case "NewTeamCurrency":
                            data.NewTeamCurrency = CurrencyDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;

                        case "Energy":
                            // Each value goes through EnergyTuningData.ReadJson, so per-type
                            // fields missing from the JSON take that class's initializer values.
                            data.Energy = JsonDeserializer.DeserializeDictionaryType
                                <Dictionary<EnergyType, EnergyTuningData>, EnergyType, EnergyTuningData>
                                (reader, objectType, existingValue, serializer, EnergyTuningData.ReadJson);
                            break;

                        case "EnergyBaseTimeTolerance":
                            data.EnergyBaseTimeTolerance = JsonDeserializer.DeserializeValue<double>(reader);
                            break;

                        case "IAPStoreItems":
                            data.IAPStoreItems = IAPStoreItemDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;

                        case "IAPStores":
                            data.IAPStores = JsonDeserializer.DeserializeDictionaryType
                                <SortedDictionary<string, IAPStoreDataDict>, string, IAPStoreDataDict> 
                                (reader, objectType, existingValue, serializer, IAPStoreDataDict.ReadJson);
                            break;

                        case "CardPackStore":
                            data.CardPackStore = CardPackStoreData.ReadJson(reader, objectType, existingValue, serializer);
                            break;

                        case "EnergyStore":
                            data.EnergyStore = StoreData.ReadJson(reader, objectType, existingValue, serializer);
                            break;

                        case "PriceFusionCostPerRank":
                            data.PriceFusionCostPerRank = JsonDeserializer.DeserializeDictionaryType
                                <SortedDictionary<ItemRank, CurrencyDict>, ItemRank, CurrencyDict>
                                (reader, objectType, existingValue, serializer, CurrencyDict.ReadJson);
                            break;

                        case "FusionEvolvedCostMultiplier":
                            data.FusionEvolvedCostMultiplier = JsonDeserializer.DeserializeValue<int>(reader);
                            break;

                        case "PriceEvolutionCostPerRank":
                            data.PriceEvolutionCostPerRank = JsonDeserializer.DeserializeDictionaryType
                                <SortedDictionary<ItemRank, CurrencyDict>, ItemRank, CurrencyDict>
                                (reader, objectType, existingValue, serializer, CurrencyDict.ReadJson);
                            break;

                        case "ThirdPartyRewardConversionRates":
                            data.ThirdPartyRewardConversionRates = JsonDeserializer.DeserializeDictionaryType
                                <SortedDictionary<string, ThirdPartyRewardConversionRate>, string, ThirdPartyRewardConversionRate>
                                (reader, objectType, existingValue, serializer, ThirdPartyRewardConversionRate.ReadJson);
                            break;

                        case "GrindCardValue":
                            // GrindCardValue has two levels: the outer reader handles the
                            // InventoryItemType keys and calls this lambda for each value, which
                            // reads the inner ItemRank-to-CurrencyDict object. So
                            // GrindCardValue[type][rank] ends up holding the CurrencyDict found
                            // under that rank inside that type's object.
                            JsonDeserializer.InstantiateMethod dictionaryReader = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeDictionaryType <SortedDictionary<ItemRank, CurrencyDict>, 
                                       ItemRank, CurrencyDict> (r, o, e, s, CurrencyDict.ReadJson);
                            };
                            data.GrindCardValue = JsonDeserializer.DeserializeDictionaryType
                                <SortedDictionary<InventoryItemType, SortedDictionary<ItemRank, CurrencyDict>>, InventoryItemType, SortedDictionary<ItemRank, CurrencyDict>>
                                (reader, objectType, existingValue, serializer, dictionaryReader);
                            break;

                        case "EvoCardValue":
                            data.EvoCardValue = JsonDeserializer.DeserializeDictionaryType
                                <SortedDictionary<EvoDropTypes, CurrencyDict>, EvoDropTypes, CurrencyDict>
                                (reader, objectType, existingValue, serializer, CurrencyDict.ReadJson);
                            break;

                        case "RewardedVideoProvidersPriority":
                            // The lambda wraps DeserializeList<string> as the per-value reader, so
                            // each key maps to its list of strings in JSON order.
                            JsonDeserializer.InstantiateMethod subReader = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeList<string>(r, o, e, s);
                            };
                            data.RewardedVideoProvidersPriority = JsonDeserializer.DeserializeDictionaryType
                                <SortedDictionary<string, List<string>>, string, List<string>>
                                (reader, objectType, existingValue, serializer, subReader);
                            break;

                        case "RewardedVideoProvidersAmountOverrides":
                            // Same two-level pattern as GrindCardValue: the outer reader handles
                            // the string keys and this lambda reads each inner string-to-int
                            // object.
                            JsonDeserializer.InstantiateMethod subReader2 = (r, o, e, s) =>
                            {
                                return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, int>, string, int>
                                                                                (r, o, e, s, CurrencyDict.ReadJson);
                            };
                            data.RewardedVideoProvidersAmountOverrides = JsonDeserializer.DeserializeDictionaryType
                                <SortedDictionary<string, SortedDictionary<string, int>>, string, SortedDictionary<string, int>>
                                (reader, objectType, existingValue, serializer, subReader2);
                            break;

                        case "PurchaseBonuses":
                            // The value is skipped whole, so data.PurchaseBonuses stays null after
                            // this reader.
                            reader.Skip();
                            break;

                        case "RewardBundleTypes":
                            // No per-value method is passed, so how each RewardBundleTypes value
                            // is built is left to DeserializeDictionaryType and the serializer.
                            data.RewardBundleTypes = JsonDeserializer.DeserializeDictionaryType<Dictionary<string, RewardBundleTypes>, string, RewardBundleTypes>
                                                        (reader, objectType, existingValue, serializer);
                            break;

                        // EnergyStoreImproved is read with the serializer, matching how it is
                        // written.
                        case "EnergyStoreImproved":
                            // Moves from the property name onto the value's first token, because
                            // serializer.Deserialize starts from the current token.
                            reader.Read();
                            data.EnergyStoreImproved = serializer.Deserialize<EnergyStoreData>(reader);
                            break;

                        default:
                            // Unknown top-level keys are skipped with their whole value.
                            reader.Skip();
                            break;
                    }
                }
                // when found, exit out of while loop
                else if (reader.TokenType == JsonToken.EndObject)
                    break;
            }

            return data;
        }

        /// <summary>
        /// Writes one object with a fixed list of keys in a fixed order; each value goes through
        /// serializer.Serialize, so nested types use whatever converters the serializer has, and a
        /// null field is written as JSON null.
        /// </summary>
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            PricesData data = (PricesData)value;

            writer.WriteStartObject();

            writer.WritePropertyName("RevenueSplit");
            serializer.Serialize(writer, data.RevenueSplit);

            writer.WritePropertyName("NewTeamCurrency");
            serializer.Serialize(writer, data.NewTeamCurrency);

            writer.WritePropertyName("Energy");
            // The private Energy dictionary is written under the same "Energy" key that ReadJson
            // looks for.
            serializer.Serialize(writer, data.Energy);

            writer.WritePropertyName("EnergyBaseTimeTolerance");
            serializer.Serialize(writer, data.EnergyBaseTimeTolerance);

            writer.WritePropertyName("IAPStoreItems");
            serializer.Serialize(writer, data.IAPStoreItems);

            writer.WritePropertyName("IAPStores");
            serializer.Serialize(writer, data.IAPStores);

            writer.WritePropertyName("CardPackStore");
            serializer.Serialize(writer, data.CardPackStore);

            writer.WritePropertyName("EnergyStore");
            serializer.Serialize(writer, data.EnergyStore);

            writer.WritePropertyName("PriceFusionCostPerRank");
            serializer.Serialize(writer, data.PriceFusionCostPerRank);

            writer.WritePropertyName("FusionEvolvedCostMultiplier");
            serializer.Serialize(writer, data.FusionEvolvedCostMultiplier);

            writer.WritePropertyName("PriceEvolutionCostPerRank");
            serializer.Serialize(writer, data.PriceEvolutionCostPerRank);

            writer.WritePropertyName("ThirdPartyRewardConversionRates");
            serializer.Serialize(writer, data.ThirdPartyRewardConversionRates);

            writer.WritePropertyName("GrindCardValue");
            serializer.Serialize(writer, data.GrindCardValue);

            writer.WritePropertyName("EvoCardValue");
            serializer.Serialize(writer, data.EvoCardValue);

            writer.WritePropertyName("RewardedVideoProvidersPriority");
            serializer.Serialize(writer, data.RewardedVideoProvidersPriority);

            writer.WritePropertyName("RewardedVideoProvidersAmountOverrides");
            serializer.Serialize(writer, data.RewardedVideoProvidersAmountOverrides);

            // EnergyStoreImproved is written with the serializer and read back the same way.
            writer.WritePropertyName("EnergyStoreImproved");
            serializer.Serialize(writer, data.EnergyStoreImproved);

            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// Registered on a JsonSerializer, it makes PricesData use the hand-written reader and writer
    /// instead of the default contract.
    /// </summary>
    public class PricesDataConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            SportsData.PricesData.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields null without calling PricesData.ReadJson.
            if (reader.TokenType == JsonToken.Null)
                return null;
            return SportsData.PricesData.ReadJson(reader, objectType, existingValue, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            // IsAssignableFrom also matches subclasses of PricesData.
            return typeof(SportsData.PricesData).IsAssignableFrom(objectType);
        }
    }
}
