/*
 * Describes how random opponent teams are tuned for each named difficulty. A RandomTeamDists holds
 * per-rank chances, Gaussian xp percentages, a rating scale and per-slot card overrides.
 * OpponentDifficultyData maps difficulty names to these and gives each difficulty a display colour
 * from OpponentDifficultyColourData, falling back to a default. Every ReadJson here walks property
 * tokens into a fresh instance until the object's EndObject and skips properties it does not know.
 * The converters send Newtonsoft to these static methods, and the Swrveable wrapper type uses the
 * read and write it inherits from SwrveableTunables.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using dortelor.tech;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SportsData
{
  /// <summary>
  /// Fixed settings for the card in one team slot: an xp share, a rank, an evo flag and a template
  /// id.
  /// </summary>
  public class RandomTeamOverride
  {
    public double Xp = -1;   // NOTE: Xp is used per card now as a percentage of maxXp instead of flat value

    public ItemRank Rank;

    public bool Evo;

    public String templateId;
  }

  /// <summary>
  /// Per-difficulty distributions used when a random opponent team is built, each keyed by item
  /// rank except the slot overrides.
  /// </summary>
  public class RandomTeamDists
  {
    public ItemRanksDict<int> RankChance;           // NOTE: Chance that a card will be from rank distribution (primarily used for user level contextual filtering)

    public ItemRanksDict<float> EvoChance;          // NOTE: Chance that a card will be evod per rank (primarily used for user level contextual filtering)

    public ItemRanksDict<RandomExtensions.GaussianParams> RankPercentOfMaxXp;  // NOTE: Percentage of max xp that a card (based on rank) will be given when generating 

    public ItemRanksDict<RandomExtensions.GaussianParams> RankPercentOfEvoMaxXp; // NOTE: Percentage of maxevo exp  that a card (based on rank) will be given when generating 

    /// <summary>
    /// Because ReadJson starts from a new instance, a file that omits RatingScale keeps this 1.0.
    /// </summary>
    public double RatingScale = 1.0;

    /// <summary>
    /// Per-slot overrides keyed by team slot type.
    /// </summary>
    public TeamSlotTypesDict<RandomTeamOverride> PlayerOverrides;

    /// <summary>
    /// Any property name not listed here has its whole value skipped.
    /// </summary>
    public static RandomTeamDists ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      RandomTeamDists data = new RandomTeamDists();

      while(reader.Read())
      {
        if (reader.TokenType == JsonToken.PropertyName)
        {
          switch(reader.Value.ToString())
          {
            case "RankChance":
            {
              // Plain value types need no value reader, unlike the Gaussian tables below.
              data.RankChance = ItemRanksDict<int>.ReadJson(reader, objectType, existingValue, serializer);
              break;
            }
            case "EvoChance":
            {
              data.EvoChance = ItemRanksDict<float>.ReadJson(reader, objectType, existingValue, serializer);
              break;
            }
            case "RankPercentOfMaxXp":
            {
              // GaussianParams.ReadJson is passed so each rank's value is parsed as Gaussian
              // parameters rather than as a single number.
              data.RankPercentOfMaxXp = ItemRanksDict<RandomExtensions.GaussianParams>.ReadJson(reader, objectType, existingValue, serializer, RandomExtensions.GaussianParams.ReadJson);
              break;
            }
            case "RankPercentOfEvoMaxXp":
            {
              data.RankPercentOfEvoMaxXp = ItemRanksDict<RandomExtensions.GaussianParams>.ReadJson(reader, objectType, existingValue, serializer, RandomExtensions.GaussianParams.ReadJson);
              break;
            }
            case "RatingScale":
            {
              data.RatingScale = JsonDeserializer.DeserializeValue<double>(reader);
              break;
            }
            case "PlayerOverrides":
            {
              // Each override value is read by the serializer as a RandomTeamOverride.
              data.PlayerOverrides = TeamSlotTypesDict<RandomTeamOverride>.ReadJson(reader, objectType, existingValue, serializer, null);
              break;
            }
            default:
            {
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
  }

  [JsonConverter(typeof(SwrveableOpponentDifficultyTunablesConverter))]
  public class SwrveableOpponentDifficultyTunables : SwrveableTunables<SwrveableOpponentDifficultyTunables, OpponentDifficultyData>
  {}
  
  [JsonConverter(typeof(OpponentDifficultyTunablesConverter))]
  public class OpponentDifficultyData
  {
    /// <summary>
    /// RandomTeamDists for each difficulty name.
    /// </summary>
    public hhDictionary<String, RandomTeamDists> Difficulty; 

    /// <summary>
    /// Builds a new ColorData on each call from the byte list stored for diff, or from
    /// DefaultColour when diff has no entry. ColourData and its Colour map must be set, and
    /// ReadJson leaves ColourData null when the JSON has no ColourData property, in which case this
    /// throws a NullReferenceException.
    /// </summary>
    public ColorData GetColour(string diff)
    {
      var color = new ColorData();
      if (ColourData.Colour.ContainsKey(diff))
      {
        color.setFromArray(ColourData.Colour[diff]);
      }
      else
      {
        color.setFromArray(ColourData.DefaultColour);
      }
      
      return color;
    }
    
    public OpponentDifficultyColourData ColourData;

    public static OpponentDifficultyData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      OpponentDifficultyData data = new OpponentDifficultyData();

      while(reader.Read())
      {
        if (reader.TokenType == JsonToken.PropertyName)
        {
          switch(reader.Value.ToString())
          {
            case "ColourData":
            {
              // The nested reader stops at the colour object's own EndObject, so this loop carries
              // on with the next property.
              data.ColourData = OpponentDifficultyColourData.ReadJson(reader, objectType, existingValue, serializer);
              break;
            }
            case "Difficulty":
            {
              data.Difficulty = JsonDeserializer.DeserializeDictionaryType<hhDictionary<String, RandomTeamDists>, string, RandomTeamDists>(reader, objectType, existingValue, serializer);
              break;
            }
            default:
            {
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

    /// <summary>
    /// Writes ColourData before Difficulty; ReadJson accepts the two properties in either order.
    /// </summary>
    public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      if (value == null)
      {
        writer.WriteNull();
        return;
      }

      OpponentDifficultyData data = (OpponentDifficultyData)value;

      writer.WriteStartObject();

      writer.WritePropertyName("ColourData");
      serializer.Serialize(writer, data.ColourData);

      writer.WritePropertyName("Difficulty");
      serializer.Serialize(writer, data.Difficulty);

      writer.WriteEndObject();
    }
  }

  /// <summary>
  /// Colour values stored as byte lists: one per difficulty name, plus a default for names that are
  /// not listed.
  /// </summary>
  public class OpponentDifficultyColourData
  {
    public List<byte> DefaultColour;

    public hhDictionary<string, List<byte>> Colour;

    public static OpponentDifficultyColourData ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      OpponentDifficultyColourData data = new OpponentDifficultyColourData();

      while(reader.Read())
      {
        if (reader.TokenType == JsonToken.PropertyName)
        {
          switch(reader.Value.ToString())
          {
            case "DefaultColour":
            {
              // Read as a list of bytes, so each element must be a whole number from 0 to 255.
              data.DefaultColour = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
              break;
            }
            case "Colour":
            {
              data.Colour = JsonDeserializer.DeserializeDictionaryType<hhDictionary<String, List<byte>>, string, List<byte>>(reader, objectType, existingValue, serializer);
              break;
            }
            default:
            {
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
  }

  /// <summary>
  /// Routes Newtonsoft reads and writes of OpponentDifficultyData, as named by the class attribute,
  /// to its static methods.
  /// </summary>
  public class OpponentDifficultyTunablesConverter : JsonConverter
  {
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      OpponentDifficultyData.WriteJson(writer, value, serializer);
    }

    public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      // JSON null gives a null reference instead of an empty instance.
      if (reader.TokenType == JsonToken.Null)
        return null;
      return OpponentDifficultyData.ReadJson(reader, objectType, existingValue, serializer);
    }

    public override bool CanConvert(System.Type objectType)
    {
      return typeof(OpponentDifficultyData).IsAssignableFrom(objectType);
    }
  }

  public class SwrveableOpponentDifficultyTunablesConverter : JsonConverter
  {
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      // SwrveableOpponentDifficultyTunables declares no members, so this WriteJson and the
      // ReadJson below are the static methods inherited from SwrveableTunables.
      SwrveableOpponentDifficultyTunables.WriteJson(writer, value, serializer);
    }

    public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
      if (reader.TokenType == JsonToken.Null)
        return null;
      return SwrveableOpponentDifficultyTunables.ReadJson(reader, objectType, existingValue, serializer);
    }

    public override bool CanConvert(System.Type objectType)
    {
      // Also matches subclasses of SwrveableOpponentDifficultyTunables.
      return typeof(SwrveableOpponentDifficultyTunables).IsAssignableFrom(objectType);
    }
  }
}
