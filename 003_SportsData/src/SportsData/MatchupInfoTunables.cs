/*
 * Holds matchup tuning: difficulty bucket thresholds, xp per moment for each player type, and the
 * chance and weighting of moment rewards. ReadJson streams property tokens into a new instance
 * until it reaches the object's EndObject, skipping properties it does not know. WriteJson writes
 * the four fields in a fixed order. The JsonConverter attribute makes Newtonsoft use both, and a
 * JSON null becomes a null instance.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData
{
  [JsonConverter(typeof(MatchupInfoTunablesConverter))]
  public class MatchupInfoTunables
  {
    public List<int> LevelBucketsRange;

    public PlayerTypesDict<SortedDictionary<string, int>> xpForMoments;

    public float momentRewardChance;
    public SortedDictionary<string, int> momentRewardDistribution;

    /// <summary>
    /// Starts at VERY_HARD and steps the enum down one level for each threshold the difference is
    /// above. Thresholds are only counted, so their order does not matter. For example, buckets
    /// [-10, 0, 10] and a difference of 5 exceed two thresholds, giving the level two below
    /// VERY_HARD. levelBucketsRange must not be null.
    /// </summary>
    public static DifficultyLevel GetLevelFromDifficultyBuckets(List<int> levelBucketsRange, int difficultyDifference)
    {
      DifficultyLevel ret = DifficultyLevel.VERY_HARD;
      for (int i = 0; i < levelBucketsRange.Count; ++i)
      {
        if (difficultyDifference > levelBucketsRange[i])
        {
          ret--;
        }
      }
      // Clamps the result when there are more exceeded thresholds than levels below VERY_HARD, so
      // it never goes past VERY_EASY.
      if (ret <= DifficultyLevel.VERY_EASY)
      {
        ret = DifficultyLevel.VERY_EASY;
      }
      return ret;
    }

    public static MatchupInfoTunables ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      MatchupInfoTunables data = new MatchupInfoTunables();

      // Each nested value is consumed whole by its sub-reader or by Skip, so the first EndObject
      // reached here belongs to this object and ends the loop.
      while(reader.Read())
      {
        if (reader.TokenType == JsonToken.PropertyName)
        {
          switch(reader.Value.ToString())
          {
            case "LevelBucketsRange":
            {
              data.LevelBucketsRange = JsonDeserializer.DeserializeList<int>(reader, objectType, existingValue, serializer);
              break;
            }
            case "xpForMoments":
            {
              // Value reader for each player type's entry: a string-to-int sorted dictionary with
              // no further nested reader.
              JsonDeserializer.InstantiateMethod type =
              delegate(JsonReader r, System.Type o, object e, JsonSerializer s)
              {
                return JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, int>, string, int>(r, o, e, s, null);
              };
              data.xpForMoments = PlayerTypesDict<SortedDictionary<string, int>>.ReadJson(reader, objectType, existingValue, serializer, type);
              break;
            }
            case "momentRewardChance":
            {
              data.momentRewardChance = JsonDeserializer.DeserializeValue<float>(reader);
              break;
            }
            case "momentRewardDistribution":
            {
              data.momentRewardDistribution = JsonDeserializer.DeserializeDictionaryType<SortedDictionary<string, int>, string, int>(reader, objectType, existingValue, serializer, null);
              break;
            }
            default: 
            {
              // Skip moves past the unknown property's whole value, including any nested object or
              // array.
              reader.Skip();
              break;
            }
          }
        }
        else if (reader.TokenType == JsonToken.EndObject)
        {
          break;
        }
      }

      return data;
    }

    public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      if (value == null)
      {
        writer.WriteNull();
        return;
      }

      MatchupInfoTunables data = (MatchupInfoTunables)value;

      writer.WriteStartObject();

      writer.WritePropertyName("LevelBucketsRange");
      serializer.Serialize(writer, data.LevelBucketsRange);

      writer.WritePropertyName("xpForMoments");
      serializer.Serialize (writer, data.xpForMoments);

      writer.WritePropertyName("momentRewardChance");
      // The float is written directly rather than through the serializer.
      writer.WriteValue(data.momentRewardChance);

      writer.WritePropertyName("momentRewardDistribution");
      serializer.Serialize (writer, data.momentRewardDistribution);

      writer.WriteEndObject();
    }
  }

  public class MatchupInfoTunablesConverter : JsonConverter
  {
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      MatchupInfoTunables.WriteJson(writer, value, serializer);
    }

    public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      // For a non-null value the reader sits on StartObject, and ReadJson's first Read moves it to
      // the first property.
      if (reader.TokenType == JsonToken.Null)
        return null;
      return MatchupInfoTunables.ReadJson(reader, objectType, existingValue, serializer);
    }

    public override bool CanConvert(System.Type objectType)
    {
      return typeof(MatchupInfoTunables).IsAssignableFrom(objectType);
    }
  }
}
