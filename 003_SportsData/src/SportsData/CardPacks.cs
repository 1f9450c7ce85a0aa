/*
 * Defines the tuning for generating card packs, plus typed dictionary and list wrappers whose
 * ReadJson passes their own concrete type to JsonDeserializer. CardPackGenData.ReadJson walks a
 * pack object property by property, sends each one to the matching wrapper or helper, and hands
 * over SteppedRange.ReadJson for range values. GrabBag stores a count for each ItemRank under each
 * item type. ShuffleItems expands those counts into one shuffled list per type, and TakeItem pops
 * from the front of that list, so ShuffleItems must run before TakeItem is used for a type. The
 * AOT hints class only calls DeserializeDictionaryType with fixed concrete type arguments.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;
using System;
using System.Collections.Generic;
using System.Collections;
using SportsData.ClientDisplay;
using SportsData.RandomExtensions;

namespace SportsData
{
    /// <summary>
    /// Each line names one concrete instantiation of DeserializeDictionaryType, so that generic
    /// combination is referenced in code compiled ahead of time. Running the method would consume
    /// tokens from reader.
    /// </summary>
    internal static class __AOT_HINTS__CardPacks
    {
        public static void ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null )
        {
            JsonDeserializer.DeserializeDictionaryType<TeamSlotTypesDict<RandomTeamOverride>, TeamSlotType, RandomTeamOverride>( reader, objectType, existingValue, serializer, im );
            JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<PlayerCardGenData>, ItemRank, PlayerCardGenData>( reader, objectType, existingValue, serializer, im );
            JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<AbilityCardGenData>, ItemRank, AbilityCardGenData>( reader, objectType, existingValue, serializer, im );
            JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<SportsData.ClientDisplay.CardColors>, ItemRank, SportsData.ClientDisplay.CardColors>( reader, objectType, existingValue, serializer, im );
            JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<SportsData.RandomExtensions.GaussianParams>, ItemRank, SportsData.RandomExtensions.GaussianParams>( reader, objectType, existingValue, serializer, null );
            JsonDeserializer.DeserializeDictionaryType<PlayerTypesDict<SortedDictionary<string, eGrowthCurveType>>, PlayerType, SortedDictionary<string, eGrowthCurveType>>( reader, objectType, existingValue, serializer, im );
            JsonDeserializer.DeserializeDictionaryType<PlayerTypesDict<SportsData.RandomExtensions.GaussianParams>, PlayerType, SportsData.RandomExtensions.GaussianParams>( reader, objectType, existingValue, serializer, im );
            JsonDeserializer.DeserializeDictionaryType<PlayerTypesDict<SortedDictionary<string, int>>, PlayerType, SortedDictionary<string, int>>( reader, objectType, existingValue, serializer, im );
        }
    }

    /// <summary>
    /// Keyed by ItemRank in a SortedDictionary, so enumeration follows the order of the ItemRank
    /// keys. ReadJson returns this subclass rather than a plain SortedDictionary.
    /// </summary>
    public class ItemRanksDict<T> : SortedDictionary<ItemRank, T>
    {
        public static ItemRanksDict<T> ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null )
        {
            return JsonDeserializer.DeserializeDictionaryType<ItemRanksDict<T>, ItemRank, T>( reader, objectType, existingValue, serializer, im );
        }
    }

    /// <summary>
    /// Unlike the rank and role wrappers, this one is a plain Dictionary, so enumeration order is
    /// not tied to key order.
    /// </summary>
    public class TeamSlotTypesDict<T> : Dictionary<TeamSlotType, T>
    {
        public static TeamSlotTypesDict<T> ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null )
        {
            return JsonDeserializer.DeserializeDictionaryType<TeamSlotTypesDict<T>, TeamSlotType, T>( reader, objectType, existingValue, serializer, im );
        }
    }

    public class PlayerRolesDict<T> : SortedDictionary<PlayerRole, T>
    {
        public static PlayerRolesDict<T> ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null )
        {
            return JsonDeserializer.DeserializeDictionaryType<PlayerRolesDict<T>, PlayerRole, T>( reader, objectType, existingValue, serializer, im );
        }
    }

    /// <summary>
    /// Lets a JSON array of PlayerRole values deserialize straight into this named list type.
    /// </summary>
    public class PlayerRolesList : List<PlayerRole>
    {
        public static PlayerRolesList ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null )
        {
            return JsonDeserializer.DeserializeListType<PlayerRolesList, PlayerRole>( reader, objectType, existingValue, serializer, im );
        }
    }

    public class PlayerTypesDict<T> : SortedDictionary<PlayerType, T>
    {
        public static PlayerTypesDict<T> ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer, JsonDeserializer.InstantiateMethod im = null )
        {
            return JsonDeserializer.DeserializeDictionaryType<PlayerTypesDict<T>, PlayerType, T>( reader, objectType, existingValue, serializer, im );
        }
    }

    /// <summary>
    /// Tuning for one kind of card pack. Every field keeps its default (0, null or the first enum
    /// value) when its property is absent from the JSON.
    /// </summary>
    public class CardPackGenData
    {
        public int CardsPerPack;
        public string CardPackCounterName;      // CounterName in EconomyTuning used to apportion start card pack distribution

        public SortedDictionary<CardTypes, int> CardTypesDistribution;	// ALA CardTypeDist in Purchasables.

        public SortedDictionary<string, int> BoostCardTypeDistribution;

        public PlayerRolesList PlayerRolesList;
        public PlayerRolesDict<int> PlayerRolesDistribution;

        public ItemRanksDict<int> PlayerRanksDistribution;

        public SortedDictionary<string, int> FillerPlayerCardDistribution;
        public ItemRanksDict<int> NonFillerPlayerDistribution;
        public PlayerCreationType CreationType;

        public SortedDictionary<CurrencyType, int> CurrencyTypeDistribution;
        public SortedDictionary<CurrencyType, SteppedRange> CurrencyTypeAmount;

        public SortedDictionary<EnergyType, int> EnergyTypeDistribution;
        public SortedDictionary<EnergyType, SteppedRange> EnergyTypeAmount;

        /// <summary>
        /// Starts with the reader on the pack's StartObject. Unknown properties are skipped. A
        /// duplicated property is parsed twice and the later value overwrites the earlier one.
        /// </summary>
        public static CardPackGenData ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer )
        {
            CardPackGenData cpgd = new CardPackGenData();
            while ( reader.Read() )
            {
                if ( reader.TokenType == JsonToken.PropertyName )
                {
                    string propertyName = reader.Value.ToString();
                    switch ( propertyName )
                    {
                        case "CardsPerPack":
                            cpgd.CardsPerPack = JsonDeserializer.DeserializeValue<int>( reader );
                            break;

                        case "CardPackCounterName":
                            cpgd.CardPackCounterName = JsonDeserializer.DeserializeValue<string>( reader );
                            break;

                        case "CardTypesDistribution":
                            // No instantiate callback is passed, so the helper reads the int
                            // values itself. For the SteppedRange fields below, a callback is
                            // passed in this position.
                            cpgd.CardTypesDistribution = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<CardTypes, int>, CardTypes, int>( reader, objectType, existingValue, serializer );
                            break;

                        case "BoostCardTypeDistribution":
                            cpgd.BoostCardTypeDistribution = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, int>, string, int>( reader, objectType, existingValue, serializer );
                            break;

                        case "PlayerRolesList":
                            // Goes through the wrapper types, so these fields get the subclass
                            // instances their declarations require.
                            cpgd.PlayerRolesList = SportsData.PlayerRolesList.ReadJson( reader, objectType, existingValue, serializer );
                            break;

                        case "PlayerRolesDistribution":
                            cpgd.PlayerRolesDistribution = PlayerRolesDict<int>.ReadJson( reader, objectType, existingValue, serializer );
                            break;

                        case "PlayerRanksDistribution":
                            cpgd.PlayerRanksDistribution = ItemRanksDict<int>.ReadJson( reader, objectType, existingValue, serializer );
                            break;

                        case "CurrencyTypeDistribution":
                            cpgd.CurrencyTypeDistribution = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<CurrencyType, int>, CurrencyType, int>( reader, objectType, existingValue, serializer );
                            break;

                        case "CurrencyTypeAmount":
                            // SteppedRange.ReadJson parses each value of the currency-keyed
                            // dictionary.
                            cpgd.CurrencyTypeAmount = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<CurrencyType, SteppedRange>, CurrencyType, SteppedRange>( reader, objectType, existingValue, serializer, SteppedRange.ReadJson );
                            break;

                        case "EnergyTypeDistribution":
                            cpgd.EnergyTypeDistribution = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<EnergyType, int>, EnergyType, int>( reader, objectType, existingValue, serializer );
                            break;

                        case "EnergyTypeAmount":
                            cpgd.EnergyTypeAmount = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<EnergyType, SteppedRange>, EnergyType, SteppedRange>( reader, objectType, existingValue, serializer, SteppedRange.ReadJson );
                            break;

                        case "FillerPlayerCardDistribution":
                            cpgd.FillerPlayerCardDistribution = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, int>, string, int>( reader, objectType, existingValue, serializer );
                            break;

                        case "NonFillerPlayerDistribution":
                            cpgd.NonFillerPlayerDistribution = ItemRanksDict<int>.ReadJson( reader, objectType, existingValue, serializer );
                            break;

                        case "CreationType":
                            // Read as a single enum value rather than a collection.
                            cpgd.CreationType = JsonDeserializer.DeserializeValue<PlayerCreationType>( reader );
                            break;

                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if ( reader.TokenType == JsonToken.EndObject )
                {
                    break;
                }
            }
            return cpgd;
        }
    }

    #region GrabBag classes
    /// <summary>
    /// The base dictionary holds the tuning counts (item type, then rank, then count). The private
    /// items field holds the expanded lists that ShuffleItems builds and TakeItem draws from.
    /// </summary>
    public class GrabBag<T> : SortedDictionary<T, ItemRanksDict<int>>
    {
        private SortedDictionary<T, IList<ItemRank>> items = new SortedDictionary<T, IList<ItemRank>>();
        public GrabBag() { }
        /// <summary>
        /// Only the counts are copied. The copy gets a fresh, empty items table, so ShuffleItems
        /// must run on it before TakeItem.
        /// </summary>
        public GrabBag( GrabBag<T> bag ) : base( bag ) { }
        public static GrabBag<T> ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer )
        {
            // Each value of the bag is parsed as an ItemRanksDict<int>.
            JsonDeserializer.InstantiateMethod instMethod = ( r, o, e, s ) => ItemRanksDict<int>.ReadJson( r, o, e, s );
            return JsonDeserializer.DeserializeDictionaryType<GrabBag<T>, T, ItemRanksDict<int>>( reader, objectType, existingValue, serializer, instMethod );
        }

        /// <summary>
        /// for test only
        /// </summary>
        public void AddDist( T type, ItemRanksDict<int> dist )
        {
            // SortedDictionary.Add throws ArgumentException if type is already present.
            this.Add( type, dist );
        }

        /// <summary>
        /// for test only
        /// </summary>
        public void AddItem( T type, ItemRank rank )
        {
            // Creates the type's rank table on first use, then adds one to the rank's count,
            // starting from whatever getOrCreate yields for a rank not yet present.
            if ( !this.ContainsKey( type ) )
            {
                this[type] = new ItemRanksDict<int>();
            }
            var count = this[type].getOrCreate( rank );
            this[type][rank] = count + 1;
        }

        /// <summary>
        /// For each type, clears and reuses its list, then adds each rank as many times as its
        /// count. For example, {Gold: 2, Silver: 1} becomes [Gold, Gold, Silver] before shuffling.
        /// A count of zero or less adds nothing.
        /// </summary>
        public void ShuffleItems( IRandom r )
        {
            foreach ( var tuning in this )
            {
                var type = tuning.Key;

                if ( !items.ContainsKey( type ) )
                {
                    items[type] = new List<ItemRank>();
                }

                // Clearing discards anything left over from an earlier shuffle, so each call
                // starts from the full counts again.
                items[type].Clear();
                var list = items[type];
                foreach ( var ranksDict in this[type] )
                {
                    var rank = ranksDict.Key;
                    var count = ranksDict.Value;
                    for ( var i = 0; i < count; i++ )
                    {
                        list.Add( rank );
                    }
                }

                // The list itself is given to Shuffle and no result is kept, so TakeItem sees
                // whatever order the list holds after this call.
                r.Shuffle( list );
            }
        }

        /// <summary>
        /// Removes and returns the first entry of the type's list. Throws KeyNotFoundException for
        /// a type that was never shuffled, and ArgumentOutOfRangeException once the list is empty.
        /// RemoveAt(0) shifts every remaining entry.
        /// </summary>
        public ItemRank TakeItem( T itemType )
        {
            var top = items[itemType][0];
            items[itemType].RemoveAt( 0 );
            return top;
        }
    }
    #endregion GrabBag classes
}
