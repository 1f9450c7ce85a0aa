// CardPackStoreItem.cs
//
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using dortelor.tech;

namespace SportsData
{
    /// <summary>
    /// A card pack entry from the prices tuning; its Price field comes from StoreItem and is filled
    /// by ReadJson below together with the display and bundle fields.
    /// </summary>
    public class CardPackStoreItem : StoreItem
    {
        public string PackImage;
        public string RewardBundleType;
        public string TitleLocKey;
        public string DescLocKey;
        public string Notice;

        /// <summary>
        /// Expects the reader on the item's StartObject; each Read moves to the next property, a
        /// matched value is consumed by its own reader, and the loop stops at this object's
        /// EndObject. Keys are matched case-sensitively, so "price" would fall to the default
        /// branch.
        /// </summary>
        public static CardPackStoreItem ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            CardPackStoreItem res = new CardPackStoreItem();

            while(reader.Read())
            {
                if(reader.TokenType == JsonToken.PropertyName)
                {
                    switch(reader.Value.ToString())
                    {
                        case "PackImage":
                            res.PackImage = JsonDeserializer.DeserializeValue<string>(reader);
                            break;

                        case "Price":
                            res.Price = CurrencyDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;

                        case "RewardBundleType":
                            res.RewardBundleType = JsonDeserializer.DeserializeValue<string>(reader);
                            break;

                        // The JSON key "Badge" fills the Notice field; there is no "Notice" case,
                        // so a key with that name is skipped.
                        case "Badge":
                            res.Notice = JsonDeserializer.DeserializeValue<string>(reader);
                            break;

                        // Skip consumes the whole value of an unknown property, nested objects
                        // included, so an inner EndObject can't end this loop early.
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if(reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return res;
        }


        /// <summary>
        /// Works in two steps: the pack id must be listed in the store layout (ItemsOrder, or any
        /// PackItemsOrder group), and then its price is looked up and checked against the user's
        /// balance. An unlisted id returns false with an empty price, while a listed id with no
        /// price entry throws instead of returning false.
        /// </summary>
        public static bool CanPurchase(UserData user, ITuningData tuning, string cardPackType, out CurrencyDict price)
        {
            // The || short-circuits, so the PackItemsOrder groups are scanned only when ItemsOrder
            // lacks the id. Example: an id found only in the second group's Packs passes here
            // through ItemsOrderContained.
            if(tuning.prices.CardPackStore.ItemsOrder.Contains(cardPackType) || ItemsOrderContained(tuning, cardPackType))
            {
                CardPackStoreItemDict cardPackStoreItems = null;
                // CardPackStoreItems is checked first, so an id present in both dictionaries is
                // priced from CardPackStoreItems and NewCardPackStoreItems is not consulted for
                // it.
                if (tuning.prices.CardPackStore.CardPackStoreItems.ContainsKey(cardPackType))
                {
                    cardPackStoreItems = tuning.prices.CardPackStore.CardPackStoreItems;
                }
                else if (tuning.prices.CardPackStore.NewCardPackStoreItems.ContainsKey(cardPackType))
                {
                    cardPackStoreItems = tuning.prices.CardPackStore.NewCardPackStoreItems;
                }
                else
                {
                    throw new InvalidTransformationException("CanPurchase failed! '" + cardPackType +
                                   "' not found in prices.json CardPackStoreItems or NewCardPackStoreItems.");
                }

                // price is assigned before the funds check, so the caller gets the pack's price
                // even when the result is false for lack of funds.
                price = cardPackStoreItems[cardPackType].Price;
                CurrencyData currencyData = user.currency;
                return currencyData.balance.SufficientFunds(price);
            }

            // The out parameter must be set on every path; when the id isn't listed the caller
            // gets an empty CurrencyDict, not null.
            price = new CurrencyDict();
            return false;
        }

        /// <summary>
        /// Linear scan over the groups in order, returning true at the first group whose Packs
        /// holds the id; an empty PackItemsOrder gives false.
        /// </summary>
        private static bool ItemsOrderContained(ITuningData tuning, string id)
        {
            for (int i = 0, n = tuning.prices.CardPackStore.PackItemsOrder.Count; i < n; i++)
            {
                if (tuning.prices.CardPackStore.PackItemsOrder[i].Packs.Contains(id))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Pack items keyed by pack id and kept in key order by SortedDictionary; each value is parsed
    /// with CardPackStoreItem.ReadJson.
    /// </summary>
    public class CardPackStoreItemDict : SortedDictionary<string, CardPackStoreItem>
    {
        public static CardPackStoreItemDict ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JsonDeserializer.DeserializeDictionaryType<CardPackStoreItemDict, string, CardPackStoreItem>(reader, objectType, existingValue, serializer,
                                                                                                               CardPackStoreItem.ReadJson);
        }
    }

    /// <summary>
    /// One PackItemsOrder group; its Packs list is what ItemsOrderContained searches when deciding
    /// whether a pack id is listed for sale.
    /// </summary>
    [Serializable]
    public class CardPackJoinedData
    {
        public string TitleLocKey;
        public string DescLocKey;
        public string Notice;
        public List<string> Packs;
    }

    public class CardPackStoreData
    {
        /// <summary>
        /// Flat list of listed pack ids; CanPurchase checks it before the PackItemsOrder groups.
        /// </summary>
        public List<string> ItemsOrder;
        public List<CardPackJoinedData> PackItemsOrder; //newer version of ItemsOrder

        public CardPackStoreItemDict CardPackStoreItems;
        /// <summary>
        /// Second price table, consulted by CanPurchase only when CardPackStoreItems lacks the id.
        /// </summary>
        public CardPackStoreItemDict NewCardPackStoreItems;

        /// <summary>
        /// Same read loop as CardPackStoreItem.ReadJson, starting from an empty instance, so a
        /// property missing from the JSON leaves its field null.
        /// </summary>
        public static CardPackStoreData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            CardPackStoreData res = new CardPackStoreData();

            while(reader.Read())
            {
                if(reader.TokenType == JsonToken.PropertyName)
                {
                    switch(reader.Value.ToString())
                    {
                        case "ItemsOrder":
                            res.ItemsOrder = JsonDeserializer.DeserializeList<string>(reader, objectType, existingValue, serializer);
                            break;
                        case "PackItemsOrder":
                            // The groups are read by DeserializeList without a per-item reader
                            // method, unlike the two dictionaries below, which go through
                            // CardPackStoreItemDict.ReadJson.
                            res.PackItemsOrder = JsonDeserializer.DeserializeList<CardPackJoinedData>(reader, objectType, existingValue, serializer);
                            break;
                        case "CardPackStoreItems":
                            res.CardPackStoreItems = CardPackStoreItemDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        case "NewCardPackStoreItems":
                            res.NewCardPackStoreItems = CardPackStoreItemDict.ReadJson(reader, objectType, existingValue, serializer);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if(reader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }

            return res;
        }
    }
}
