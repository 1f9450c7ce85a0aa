/*
 * Holds the player catalogue loaded from JSON. Because of OptIn, only ByID (template id to raw
 * player JSON text), CardSetsByCountry and the pools JObject are read or written. ByRank and Pools
 * are built from pools only on first use. A country and card-set index of CardCatalogPlayerData
 * records is built from ByID the first time it is needed. The query methods combine that index
 * with a GameStateProxy's collection to count the total and collected cards for each country set
 * and to format them for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SportsData 
{
  // NEW FORMAT
  // PLAYER DB FILE FORMAT
  //    Converted from c# object via Newtonsoft.Json
  //    Delayed deserialization of other dictionaries and lists using a "pools" object
  // ["ByID"] : { "templateID1": { PlayerData} },...
  // ["CardSetsByCountry"] : {"USA":[1,2],...}
  // ["pools"] 
  //    ["Country]
  //      *[cardSet]a
  //        ["List"] : [ templateID1, templatID2,...]
  //        ["Rank"] : { ItemRanks : [templateID1,...],...}
  //    ["ByRank"]
  //      *[ItemRank]
  //        *[PlayerRole]
  //          [templateID1, ...]

  [JsonObject(MemberSerialization.OptIn)]
  public class PlayerDBData
  {
    /// <summary>
    /// Each instance creates its own serializer with the reader settings, and every ToObject call
    /// here uses it.
    /// </summary>
    private JsonSerializer reader;
    public PlayerDBData()
    {
      reader = JsonSerializer.Create(SerializerSettings.ReaderSettings);
    }
    private hhSortedDictionary<ItemRank, hhSortedDictionary<PlayerRole, List<string>>> _ByRank;
    public hhSortedDictionary<ItemRank,hhSortedDictionary<PlayerRole, List<string>>> ByRank
    {
      get
      {
        // Double-checked locking: the outer check skips the lock once ByRank is built, and the
        // inner check stops a second thread from parsing again after waiting. The "ByRank" pool
        // holds JSON text, so it is read as a string and parsed before conversion.
        if(_ByRank == null)
        {
          lock (ByRankLock)
          {
            if(_ByRank == null)
            {
              _ByRank = JObject
                .Parse(pools["ByRank"].Value<string>())
                .ToObject<hhSortedDictionary<ItemRank, hhSortedDictionary<PlayerRole, List<string>>>>(reader);
            }
          }
        }
        return _ByRank;
      }
    }

    [JsonProperty]
    public hhDictionary<string, string> ByID;
    
    [JsonProperty]
    private hhDictionary<Country, List<int>> CardSetsByCountry;

    /// <summary>
    /// The field initializer runs before the constructor body, so the lock object exists before
    /// ByRank can be read.
    /// </summary>
    private object ByRankLock = new object();
    
    [JsonProperty] 
    private JObject pools = new JObject();

    private hhDictionary<Country, hhDictionary<int, List<CardCatalogPlayerData>>> _countryPlayerDict;
    
    /// <summary>
    /// Built from ByID on first read; unlike ByRank, this takes no lock.
    /// </summary>
    private hhDictionary<Country, hhDictionary<int, List<CardCatalogPlayerData>>> CountryPlayerDict
    {
      get
      {
        if (_countryPlayerDict == null)
        {
          InitializeCountryPlayerDict();
        }
        return _countryPlayerDict;
      }
      set { _countryPlayerDict = value; }
    }

    private LazyJObjectText<PoolContainer> _Pools;
    public LazyJObjectText<PoolContainer> Pools
    {
      get
      {
        if (_Pools == null)
        {
          _Pools = new LazyJObjectText<PoolContainer>(pools);
        }
        return _Pools;
      }
    }

    public List<string> GetCountryByRank(Country country, ItemRank rank)
    {
      // Country pools are looked up by the enum's ToString name, then indexed by rank.
      return GetPoolByIdRank(country.ToString())[rank];
    }


    public List<string> GetPoolById(string poolName)
    {
      if (Pools.ContainsKey(poolName))
      {
        // Returns a copy, so callers can change the list without altering the stored pool; an
        // unknown pool name gives an empty list.
        return new List<string>(Pools[poolName].List);
      }
      return new List<string>();
    }

    public hhSortedDictionary<ItemRank, List<string>> GetPoolByIdRank(string poolName)
    {
      if (Pools.ContainsKey(poolName))
      {
        // Returns the stored rank dictionary itself, not a copy.
        return Pools[poolName].Rank;
      }
      return new hhSortedDictionary<ItemRank, List<string>>();
    }

    public static bool IsPoolDefault(string poolid)
    {
      // Trims and lowercases the id first, so " Default " matches.
      return poolid.Trim().ToLower() == @"default";
    }

    public PlayerData CreatePlayerInstance(string templateId, ApiParams apiParams = null)
    {
      // Parses the stored JSON on every call, so each returned PlayerData is a separate object.
      PlayerData data = JObject.Parse(ByID[templateId]).ToObject<PlayerData>(reader);
      if (apiParams != null)
      {
        data._id = apiParams.CreateDocId<PlayerData>(data);
      }
      else
      {
        // With no apiParams the id is the fixed placeholder "DUMMY" rather than a generated
        // document id.
        data._id = "DUMMY";
      }
      return data;
    }

    public IList<int> GetCardSetsForCountry(Country country)
    {
      return CardSetsByCountry.getOrCreate(country);
    }
    /// <summary>
    /// Creates empty entries for a missing country or card set and returns the stored list, not a
    /// copy; InitializeCountryPlayerDict adds players through this returned list.
    /// </summary>
    public List<CardCatalogPlayerData> GetAllPlayersForCountry(Country country, int cardSet)
    {
      hhDictionary<int, List<CardCatalogPlayerData>> countrySetPlayerDict;

      if (!CountryPlayerDict.TryGetValue(country, out countrySetPlayerDict))
      {
        countrySetPlayerDict = new hhDictionary<int, List<CardCatalogPlayerData>>();
        CountryPlayerDict.Add(country, countrySetPlayerDict);
      }
      
      if (!countrySetPlayerDict.ContainsKey(cardSet))
      {
        countrySetPlayerDict.Add(cardSet, new List<CardCatalogPlayerData>());
      }

      return CountryPlayerDict[country][cardSet];
    }

    /// <returns>Minus 1 if there is a legend countryprize in the cardset. The legend country prize is the next
    /// legend in line after all of the other legends in the country have been unlocked. If there are 0 legends in a 
    /// cardset, it returns 0</returns>
    public int GetAllPlayersForCountryExcludingLegendRewardCount(GameStateProxy gsProxy, Country country, int cardSet, List<CardCatalogPlayerData> allPlayersForCountry = null)
    {
      // Callers that already hold the set's player list can pass it in to avoid a second lookup.
      if (allPlayersForCountry == null)
      {
        allPlayersForCountry = GetAllPlayersForCountry(country, cardSet);
      }
      
      // The count is the set's size, less one when the country's reward template is a Legend and
      // is in this list. For example, 10 players including that legend give 9.
      var totalCountryPlayersCount = allPlayersForCountry.Count;
      
      // if there is a legend reward card in the player's card catalog, subtract 1 from the collected players
      // count because players aren't supposed to see the legend reward icon next to the card cabinet in their
      // cardcatalog.
      var cardTemplateID = gsProxy.tuning.cardcatalog.GetTemplateCardRewardID(country);
      
      if (!string.IsNullOrEmpty(cardTemplateID))
      {
        // Builds a full PlayerData from the player database only to read its rank.
        var isLegendCard = gsProxy.tuning.playerdb.CreatePlayerInstance(cardTemplateID, null).rank == ItemRank.Legend;
        if (isLegendCard)
        {
          var legendPlayerCardData = allPlayersForCountry.Find(pData => pData.templateId == cardTemplateID);
          
          if (legendPlayerCardData != null && allPlayersForCountry.Contains(legendPlayerCardData))
          {
            totalCountryPlayersCount--;
          }
        }
      }
      return totalCountryPlayersCount;
    }
    
    public string GetCardCollectedDisplayText(GameStateProxy gsProxy, Country country, int countrySet,
      out int collectedPlayersCount, out int totalPlayersCount)
    {
      // This call also makes sure the index has an entry for this country and set, so the lookup
      // below finds it.
      totalPlayersCount = GetAllPlayersForCountryExcludingLegendRewardCount(gsProxy, country, countrySet);
      
      // Groups the whole collection across all countries, then keeps only this country and set.
      collectedPlayersCount = 
        GroupPlayerTemplateIdsByCountry(gsProxy.collection.GetItems())[country][countrySet].Count;
      // Capped so the text never shows more collected than total. For example, owning all 10 cards
      // when the total is 9 gives "9 / 9".
      collectedPlayersCount = Math.Min(totalPlayersCount, collectedPlayersCount);
      return $"{collectedPlayersCount} / {totalPlayersCount}";
    }

    public int GetCollectedPlayersForCountryCount(GameStateProxy gsProxy, Country country, int cardSet,
        List<CardCatalogPlayerData> allPlayersForCountry = null)
    {
      if (allPlayersForCountry == null)
      {
        allPlayersForCountry = GetAllPlayersForCountry(country, cardSet);
      }
      
      // Counts the set's players whose templateId appears in the collection items.
      return allPlayersForCountry.FindAll(player => gsProxy.collection.GetItems().Contains(player.templateId)).Count;
    }
    /// <returns>Dictionary of Country, set, and Player's templateId that they own in this set</returns>
    public IDictionary<Country, hhDictionary<int, IList<CardCatalogPlayerData>>> GroupPlayerTemplateIdsByCountry(IList<string> collectedTemplateIDs)
    {
      // Every country and set in the index gets an entry, with an empty list where none are owned.
      var collectedPlayerTemplateIDs = new hhDictionary<Country, hhDictionary<int, IList<CardCatalogPlayerData>>>();

      foreach (var countryPlayerSetHolder in CountryPlayerDict)
      {
        var country = countryPlayerSetHolder.Key;

        collectedPlayerTemplateIDs[country] = new hhDictionary<int, IList<CardCatalogPlayerData>>();

        foreach (var cardSetPlayerHolder in CountryPlayerDict[country])
        {
          collectedPlayerTemplateIDs[country][cardSetPlayerHolder.Key] = cardSetPlayerHolder.Value.FindAll(player =>
                                                                         collectedTemplateIDs.Contains(player.templateId));
        }
      }
      return collectedPlayerTemplateIDs;
    }

    public bool DoesPlayerHaveAllCardsInSet(Country country, int cardSet, GameStateProxy gsProxy)
    {
      var allPlayersForCountry = GetAllPlayersForCountry(country, cardSet);
      var allPlayerCount = GetAllPlayersForCountryExcludingLegendRewardCount(gsProxy, country, cardSet, allPlayersForCountry);
      var allCollectedPlayerCount = GetCollectedPlayersForCountryCount(gsProxy, country,
        cardSet, allPlayersForCountry);
      // Uses >= because the collected count is not reduced for the legend reward, so owning that
      // card can make it exceed the total by one.
      return allCollectedPlayerCount >= allPlayerCount;
    }
    
    public string GetDisplayCountrySetIndex(Country country, int set)
    {
      // Display index is 1-based; a set not in the country's list gives IndexOf -1 and displays
      // "0".
      return (GetCountrySetIndex(country, set) + 1).ToString();
    }

    private int GetCountrySetIndex(Country country, int set)
    {
      return GetCardSetsForCountry(country).IndexOf(set);
    }

    private void InitializeCountryPlayerDict()
    {
      // Assigning through the setter first makes the field non-null, so the
      // GetAllPlayersForCountry calls below do not start this initialization again.
      CountryPlayerDict = new hhDictionary<Country, hhDictionary<int, List<CardCatalogPlayerData>>>();

      foreach (var playerKeyValue in ByID)
      {
        // Each record parses its JSON once here, but the full PlayerData is built only when
        // ToPlayerData is called.
        var playerCardData = new CardCatalogPlayerData(playerKeyValue.Value);

        var country = playerCardData.country;
        var playersByCountry = GetAllPlayersForCountry(country, playerCardData.cardSet);
        playersByCountry.Add(playerCardData);
      }
    }
  }

  /// <summary>
  /// The body only creates an hhSortedDictionary&lt;PlayerRole, List&lt;string&gt;&gt; and an
  /// hhDictionary&lt;Country, List&lt;int&gt;&gt; and reads their counts; the results are
  /// discarded.
  /// </summary>
  internal static class __HintAOT_PlayerDBData
  {
    private static void __HintAOT_PlayerDBDataFunc(this PlayerDBData pThis)
    {
      hhSortedDictionary<PlayerRole, List<string>> test1 = new hhSortedDictionary<PlayerRole, List<string>>();
      int i = test1.Count;
      i++;
      hhDictionary<Country, List<int>> test2 = new hhDictionary<Country, List<int>>();
      int d = test2.Count;
      d++;
    }
  }
}
