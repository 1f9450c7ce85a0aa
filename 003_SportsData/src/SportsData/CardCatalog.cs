/*
 * Defines sorted dictionaries keyed by level, growth-curve type, item rank or fusion bonus type,
 * and gives each a static ReadJson that passes parsing to
 * JsonDeserializer.DeserializeDictionaryType. The nested tables, curves of levels and ranks of
 * levels, pass LevelsDict.ReadJson as the value reader, so inner level tables are parsed the same
 * way as a standalone LevelsDict. Because each type is a SortedDictionary, keys iterate in
 * ascending order whatever their order in the JSON. Also declares the pool entry shape and a
 * converter that routes PlayerLevelsData through its own static read and write methods.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SportsData
{
  public class LevelsDict : SortedDictionary<int, int>
  {
    public static LevelsDict ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      // No value reader is passed, so each level key maps straight to an int read from the JSON.
      return JsonDeserializer.DeserializeDictionaryType<LevelsDict, int, int>(reader, objectType, existingValue, serializer);
    }
  }

  public class GrowthCurveDict : SortedDictionary<eGrowthCurveType, LevelsDict>
  {
    public static GrowthCurveDict ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      // LevelsDict.ReadJson is supplied so each curve's value is built as a LevelsDict rather than
      // read generically.
      return JsonDeserializer.DeserializeDictionaryType<GrowthCurveDict, eGrowthCurveType, LevelsDict>(reader, objectType, existingValue, serializer, LevelsDict.ReadJson);
    }
  }

  public class EvoBonusXpTransferDict : SortedDictionary<ItemRank, int>
  {
    public static EvoBonusXpTransferDict ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      return JsonDeserializer.DeserializeDictionaryType<EvoBonusXpTransferDict, ItemRank, int>(reader, objectType, existingValue, serializer);
    }
  }

  public class XpTransferDict : SortedDictionary<ItemRank, LevelsDict>
  {
    public static XpTransferDict ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      // The LevelsDict.ReadJson value reader turns each rank's entry into a sorted level table.
      return JsonDeserializer.DeserializeDictionaryType<XpTransferDict, ItemRank, LevelsDict>(reader, objectType, existingValue, serializer, LevelsDict.ReadJson);
    }
  }

  public class BonusesDict : SortedDictionary<FusionBonusTypes, double>
  {
    public static BonusesDict ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      return JsonDeserializer.DeserializeDictionaryType<BonusesDict, FusionBonusTypes, double>(reader, objectType, existingValue, serializer);
    }
  }

  /// <summary>
  /// One named pool: a flat List of template ids, plus Rank, which groups ids by item rank.
  /// </summary>
  public class PoolContainer
  {
    public List<string> List;
    public hhSortedDictionary<ItemRank, List<string>> Rank;
  }

  /// <summary>
  /// Routes Newtonsoft reads and writes of PlayerLevelsData to that type's static methods.
  /// </summary>
  public class PlayerLevelsDataConverter : JsonConverter
  {
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      PlayerLevelsData.WriteJson(writer, value, serializer);
    }

    public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      return PlayerLevelsData.ReadJson(reader, objectType, existingValue, serializer);
    }

    public override bool CanConvert(System.Type objectType)
    {
      // IsAssignableFrom makes the converter accept subclasses of PlayerLevelsData as well.
      return typeof(PlayerLevelsData).IsAssignableFrom(objectType);
    }
  }
}
