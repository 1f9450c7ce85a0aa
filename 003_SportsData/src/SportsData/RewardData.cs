/*
 * Reads and writes rewards whose JSON shape depends on their RewardType. RewardData.ReadJson first
 * collects every known property, keeping the "Reward" value as a JToken, and only then picks the
 * subclass for the type and parses the buffered token into it. RewardData.WriteJson writes the
 * shared RewardType and RewardSource keys and then calls the matching subclass's static WriteJson
 * to add its own keys inside the same object. RewardDataDict holds rewards by string key, and its
 * converter attribute makes Newtonsoft use these readers and writers wherever that dictionary type
 * is serialized.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using UnityEngine;

using dortelor.tech;
using Newtonsoft.Json.Linq;

namespace SportsData
{
    /// <summary>
    /// The attribute makes Newtonsoft use RewardsDataDictConverter for this type without
    /// registering it on the serializer.
    /// </summary>
    [JsonConverter(typeof(RewardsDataDictConverter))]
    public class RewardDataDict : hhDictionary<string, RewardData>
    {
        /// <summary>
        /// Each value is parsed by RewardData.ReadJson, so entries come back as the subclass named
        /// by their RewardType.
        /// </summary>
        public static RewardDataDict ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JsonDeserializer.DeserializeDictionaryType<RewardDataDict, string, RewardData>(reader, objectType, existingValue, serializer, 
                                                                                                   RewardData.ReadJson);
        }

        /// <summary>
        /// Writes the entries as one object whose property names are the dictionary keys; each
        /// value is written by RewardData.WriteJson directly rather than through the serializer.
        /// </summary>
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            RewardDataDict values = (RewardDataDict)value;

            writer.WriteStartObject();
            foreach (var v in values)
            {
                writer.WritePropertyName(v.Key);
                RewardData.WriteJson(writer, v.Value, serializer);
            }
            writer.WriteEndObject();

        }
    }

    public class RewardsDataDictConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            RewardDataDict.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return RewardDataDict.ReadJson(reader, objectType, existingValue, serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(RewardDataDict).IsAssignableFrom(objectType);
        }
    }

    /// <summary>
    /// Base of the reward classes; ReadJson returns a subclass instance chosen by RewardType, with
    /// the shared fields set on it.
    /// </summary>
    public class RewardData
    {
        public RewardType RewardType;
        public string RewardSource;

        /// <summary>
        /// Keys can arrive in any order, so all values are first read into locals and the object is
        /// built after the loop ends. Example: a "Reward" key placed before "RewardType" still
        /// works, because the Reward value is held as a JToken until the type is known.
        /// </summary>
        public static RewardData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            RewardData res = null;

            // Defaults for absent keys: no RewardType gives a NoRewardData, and a missing
            // RewardSource becomes String.Empty.
            RewardType rewardType = RewardType.NoReward;
            string rewardSource = String.Empty;
            string packType = String.Empty;
            int energyIncrement = 0;
            EnergyType energyType = EnergyType.Count;
            EvoItemName evoItemName = EvoItemName.Count;
            string templateId = String.Empty;

            JToken rewardToken = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    switch (reader.Value.ToString())
                    {
                        case "RewardType":
                            rewardType = JsonDeserializer.DeserializeValue<RewardType>(reader);
                            break;

                        case "RewardSource":
                            rewardSource = JsonDeserializer.DeserializeValue<string>(reader);
                            break;

                        case "PackType":
                            packType = JsonDeserializer.DeserializeValue<string>(reader);
                            break;

                        case "Reward":
                            // Steps onto the value so serializer.Deserialize reads it whole into a
                            // JToken tree, which later gets its own reader through CreateReader.
                            reader.Read();
                            rewardToken = (JToken)serializer.Deserialize(reader);
                            break;

                        case "EnergyIncrement":
                            energyIncrement = JsonDeserializer.DeserializeValue<int>(reader);
                            break;

                        case "EnergyType":
                            energyType = JsonDeserializer.DeserializeValue<EnergyType>(reader);
                            break;

                        case "ItemName":
                            evoItemName = JsonDeserializer.DeserializeValue<EvoItemName>(reader);
                            break;

                        case "TemplateId":
                            templateId = JsonDeserializer.DeserializeValue<string>(reader);
                            break;

                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                    break;
            }

            // Only the locals that belong to the chosen type are copied in; for example PackType
            // is used only for CardPack and TemplateId only for Player.
            switch (rewardType)
            {
                case RewardType.Currency:
                    CurrencyRewardData currencyRewardData = new CurrencyRewardData();
                    res = currencyRewardData;
                    // CreateReader gives a fresh reader over the buffered token, so parsing the
                    // reward doesn't move the outer reader, which already sits at this object's
                    // end.
                    currencyRewardData.Reward = CurrencyDict.ReadJson(rewardToken.CreateReader(), objectType, existingValue, serializer);
                    break;

                case RewardType.Cards:
                    CardsRewardData cardsRewardData = new CardsRewardData();
                    res = cardsRewardData;
                    cardsRewardData.Reward = JsonDeserializer.DeserializeList<CardRewardData>(rewardToken.CreateReader(), objectType, existingValue, serializer, 
                                                                                              CardRewardData.ReadJson);
                    break;

                case RewardType.CardPack:
                    CardPackRewardData cardPackRewardData = new CardPackRewardData();
                    res = cardPackRewardData;
                    cardPackRewardData.PackType = packType;
                    break;

                case RewardType.Energy:
                    EnergyRewardData energyRewardData = new EnergyRewardData();
                    res = energyRewardData;
                    energyRewardData.Reward.EnergyIncrement = energyIncrement;
                    energyRewardData.Reward.EnergyType = energyType;
                    break;

                case RewardType.Player:
                    PlayerRewardData playerRewardData = new PlayerRewardData();
                    res = playerRewardData;
                    playerRewardData.TemplateId = templateId;
                    break;

                case RewardType.NoReward:
                    NoRewardData noReward = new NoRewardData();
                    res = noReward;
                    break;
            }

            // The shared fields are set after the switch so each subclass gets them the same way.
            res.RewardType = rewardType;
            res.RewardSource = rewardSource;
            return res;
        }

        /// <summary>
        /// Writes one object: RewardType, then RewardSource if non-empty, then the subclass keys.
        /// RewardType must match the object's class, because each subclass writer casts value to
        /// its own type.
        /// </summary>
        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            RewardData data = (RewardData)value;

            writer.WriteStartObject();

            writer.WritePropertyName("RewardType");
            serializer.Serialize(writer, data.RewardType);

            // An empty RewardSource is left out; ReadJson turns a missing key back into
            // String.Empty, so null and "" both read back as String.Empty.
            if(!String.IsNullOrEmpty(data.RewardSource))
            {
                writer.WritePropertyName("RewardSource");
                serializer.Serialize(writer, data.RewardSource);
            }

            switch (data.RewardType)
            {
                case RewardType.Currency:
                    CurrencyRewardData.WriteJson(writer, value, serializer);
                    break;

                case RewardType.Cards:
                    CardsRewardData.WriteJson(writer, value, serializer);
                    break;

                case RewardType.CardPack:
                    CardPackRewardData.WriteJson(writer, value, serializer);
                    break;

                case RewardType.Energy:
                    EnergyRewardData.WriteJson(writer, value, serializer);
                    break;

                case RewardType.Player:
                    PlayerRewardData.WriteJson(writer, value, serializer);
                    break;

                case RewardType.NoReward:
                    NoRewardData.WriteJson(writer, value, serializer);
                    break;
            }

            writer.WriteEndObject();
        }
    }

    public class CurrencyRewardData : RewardData
    {
        public CurrencyDict Reward;

        /// <summary>
        /// The new static WriteJson hides the base one and writes only the "Reward" property,
        /// because RewardData.WriteJson has already opened the object and closes it afterwards.
        /// </summary>
        public new static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            CurrencyRewardData data = (CurrencyRewardData)value;

            writer.WritePropertyName("Reward");
            serializer.Serialize(writer, data.Reward);
        }
    }

    public class CardsRewardData : RewardData
    {
        public List<CardRewardData> Reward;

        /// <summary>
        /// Same split as CurrencyRewardData: only the "Reward" list is written here, inside the
        /// object RewardData.WriteJson opened.
        /// </summary>
        public new static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            CardsRewardData data = (CardsRewardData)value;
            writer.WritePropertyName("Reward");
            serializer.Serialize(writer, data.Reward);
        }
    }
}
