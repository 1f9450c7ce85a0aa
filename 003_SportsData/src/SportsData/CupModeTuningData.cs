/*
 * Describes cup mode tuning: a setup block, a set of named groups, and a set of named cups. The
 * setup block holds a snapshot with a restart cost, score-difference tables and a draw percentage.
 * Each cup carries a structure, team counts, rewards, opponents and prerequisites.
 * CupModeTuningData, SetupData and SnapshotData read themselves with hand-written loops that fill
 * fields by property name, skip unknown properties and stop at the object's closing brace. Groups
 * and Cups are built by the shared dictionary helper instead. WriteJson emits only Setup, Groups
 * and Cups and leaves their inner shape to the serializer.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using dortelor.tech;
using UnityEngine;

namespace SportsData
{
	/// <summary>
	/// The class body is empty, so the static ReadJson and WriteJson that its converter calls
	/// resolve to members of the generic base type.
	/// </summary>
	[JsonConverter(typeof(SwrveableCupModeTunablesConverter))]
	public class SwrveableCupModeTunables : SwrveableTunables<SwrveableCupModeTunables, CupModeTuningData>
	{
	}

	[JsonConverter(typeof(CupModeTunablesConverter))]
	public class CupModeTuningData
	{
		/// <summary>
		/// Count has the implicit value 3, one past TableKnockout, which equals the number of
		/// structure values declared before it.
		/// </summary>
		public enum StructureType
		{
			Table,      //Liga
			Knockout,   //KnockoutRound
			TableKnockout,
			Count
		}

		public class OpponentPropertyData
		{
			public string TeamName;
			public string TextureId;
			public string PaletteId;
			public string Difficulty;
			public string TutorialKey;
			public int FailKnockBack;
			public hhDictionary<MatchFlowData.Moment, TeamSlotType> PositionOverrideMap;
			public hhDictionary<MatchFlowData.Moment, bool> ProbabilityResultOverrides;
			public int RandomSeed;
		}

		public class TrophyData
		{
			public string ModelName;
			public int SlotIndex;
		}

		public class CupOpponentData
		{
			public Dictionary<int, GeneralReward> MatchRewards;
			public List<OpponentPropertyData> Properties;
		}

		public class PrerequisiteData
		{
			public string[] CupsWonKeys;
		}

		public class CupData
		{
			public string Title;
			public string Desc;
			public TrophyData TrophyInfo;
			public int TableTeamCount;
			public int KnockoutTeamCount;
			public StructureType Structure;
			public int TableTeamPlayCount;
			public GeneralReward[] Rewards;
			public CupOpponentData CupOpponentInfo;
			public MatchCostData MatchInfo;
			public PrerequisiteData CupPreReq;
			public string CupDifficultyLocKey;
			public string CupColourKey;
			public float CupScale;
			public bool IgnoreDraws;
			public bool IgnoreLosses;
			public bool IgnoreResults;
			public bool NeedsBridgeToNextCup;
			public bool ShowsCupReward;
		    public RewardGeneratorTuningData.RewardClass CupRewardClass;
	    }

		public class SnapshotData
		{
			public MatchCostData RestartCost;
			/// <summary>
			/// Each SortedDictionary keeps its int keys in ascending order, whatever order the JSON
			/// lists them in.
			/// </summary>
			public hhDictionary<MatchResult, SortedDictionary<int, int>> ScoreDiff;
			public float DrawPercentage;

			/// <summary>
			/// Reads RestartCost through MatchCostData.ReadJson and ScoreDiff through the
			/// dictionary helper. Absent properties leave null references and a DrawPercentage of
			/// 0.
			/// </summary>
			public static SnapshotData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var snapshot = new SnapshotData();
				while (reader.Read())
				{
					switch (reader.TokenType)
					{
						case JsonToken.PropertyName:
							string propertyName = reader.Value.ToString();

							switch (propertyName)
							{
								case "RestartCost":
									snapshot.RestartCost = MatchCostData.ReadJson(reader, objectType, existingValue, serializer);
									break;

								case "ScoreDiff":
									snapshot.ScoreDiff = JsonDeserializer.DeserializeDictionaryType<hhDictionary<MatchResult, SortedDictionary<int, int>>, MatchResult, SortedDictionary<int, int>>(reader, objectType, existingValue, serializer);
									break;

								case "DrawPercentage":
									snapshot.DrawPercentage = JsonDeserializer.DeserializeValue<float>(reader);
									break;

								default:
									reader.Skip();
									break;
							}
							break;

						case JsonToken.EndObject:
							return snapshot;
					}
				}
				return snapshot;
			}
		}

		public class SetupData
		{
			public SnapshotData Snapshot;
			/// <summary>
			/// Stays true when the JSON omits EnableSimulateOnComplete, because SetupData.ReadJson
			/// starts from a new instance.
			/// </summary>
			public bool EnableSimulateOnComplete = true;

			/// <summary>
			/// Snapshot delegates to SnapshotData.ReadJson, which must consume the whole nested
			/// object. Only then is the EndObject seen here SetupData's own.
			/// </summary>
			public static SetupData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var setup = new SetupData();
				while (reader.Read())
				{
					switch (reader.TokenType)
					{
						case JsonToken.PropertyName:
							string propertyName = reader.Value.ToString();

							switch (propertyName)
							{
								case "Snapshot":
									setup.Snapshot = SnapshotData.ReadJson(reader, objectType, existingValue, serializer);
									break;

								case "EnableSimulateOnComplete":
									setup.EnableSimulateOnComplete = JsonDeserializer.DeserializeValue<bool>(reader);
									break;

								default:
									reader.Skip();
									break;
							}
							break;

						case JsonToken.EndObject:
							return setup;
					}
				}
				return setup;
			}
		}

		public class GroupData
		{
			public string Title;
			public string Desc;
			public string[] CupKeys;
			public string BackgroundImage;
			public int ScrollerIndex;
			public bool Hidden;
		}

		[JsonProperty]
		public SetupData Setup;
		[JsonProperty]
		public hhDictionary<string, GroupData> Groups;
		[JsonProperty]
		public hhDictionary<string, CupData> Cups;


		/// <summary>
		/// Expects the reader on this object's StartObject. Groups and Cups come from the
		/// dictionary helper with no per-value reader method, whereas Setup uses its own reader.
		/// </summary>
		public static CupModeTuningData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			CupModeTuningData o = new CupModeTuningData();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
						string propertyName = reader.Value.ToString();

						switch (propertyName)
						{
							case "Setup":
								o.Setup = SetupData.ReadJson(reader, objectType, existingValue, serializer);
								break;
							case "Groups":
								o.Groups = JsonDeserializer.DeserializeDictionaryType<hhDictionary<string, GroupData>, string, GroupData>(reader, objectType, existingValue, serializer);
								break;

							case "Cups":
								o.Cups = JsonDeserializer.DeserializeDictionaryType<hhDictionary<string, CupData>, string, CupData>(reader, objectType, existingValue, serializer);
								break;
							default:
								reader.Skip();
								break;
						}
						break;

					case JsonToken.EndObject:
						return o;
				}
			}
			return o;
		}

		/// <summary>
		/// A null value writes JSON null. Otherwise only the three top-level members are written.
		/// The nested setup, group and cup types are shaped by the serializer's settings and any
		/// converters they have, not by the readers above.
		/// </summary>
		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
				return;
			}
			CupModeTuningData data = (CupModeTuningData)value;
			writer.WriteStartObject ();

			writer.WritePropertyName("Setup");
			serializer.Serialize(writer, data.Setup);

			writer.WritePropertyName("Groups");
			serializer.Serialize(writer, data.Groups);

			writer.WritePropertyName("Cups");
			serializer.Serialize(writer, data.Cups);

			writer.WriteEndObject();
		}
	}
}
