/*
 * Reads game configuration JSON into typed objects for card packs, card generation and client
 * display, using Newtonsoft.Json's streaming reader. Each ReadJson creates an empty object and
 * reads tokens. On each property name it calls the reader for that field's type or a
 * JsonDeserializer helper, skips unknown properties, and returns at the EndObject of its own
 * level. Readers nest inside one another. This relies on each nested reader leaving the reader at
 * the end of the value it consumed, so the outer loop carries on with the next property name.
 * CardPacksData is bound to its converter by attribute and is the only type here that also writes
 * JSON.
 */
using System;

using UnityEngine;

using Newtonsoft.Json;

using System.Collections.Generic;
using System.Linq;

using dortelor.tech;

using SportsData;
using SportsData.RandomExtensions;


namespace SportsData
{
	/// <summary>
	/// Starter pack settings, split into distribution data and card lists.
	/// </summary>
	public class StarterPack
	{
		public StarterPackDists				Dists;

		public StarterPackCards				Cards;

		/// <summary>
		/// Works when the reader is on the property name (as called from CardPacksData) or on the
		/// StartObject token. Neither token type matches a case, so the first Read moves past it.
		/// If the stream ends before the closing brace, Read returns false and the partially filled
		/// object is returned.
		/// </summary>
		public static StarterPack ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = new StarterPack();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					// Properties may appear in any order. One that is repeated is read again and
					// the later value replaces the earlier one.
					case JsonToken.PropertyName:
					switch (reader.Value.ToString())
					{
						case "Dists":			obj.Dists			= StarterPackDists.ReadJson(reader, objectType, existingValue, serializer); break;
						case "Cards":			obj.Cards			= StarterPackCards.ReadJson(reader, objectType, existingValue, serializer); break;
						// Skip on a PropertyName token moves past that property's whole value,
						// including any nested object or array, so unknown keys do not unbalance
						// the loop.
						default:				reader.Skip(); break;
					}
					break;

					case JsonToken.EndObject:
					// A plain break would only leave the switch; the goto leaves the while loop as
					// well, ending this object's read at its own closing brace.
					goto ExitReadJson;
				}
			}

		ExitReadJson:
			return obj;
		}

		public class PlayerIdsList
		{
			public List<string> PlayerIds;
		}

		/// <summary>
		/// Distribution settings used when building a starter pack: a GrabBag of player types,
		/// lists of player ids, and per-slot overrides.
		/// </summary>
		public class StarterPackDists
		{
			public GrabBag<PlayerType>					Players;

			public List<PlayerIdsList>					DefinedPlayers;
			
			public TeamSlotTypesDict<RandomTeamOverride>	PlayerOverrides;

			/// <summary>
			/// Same read loop as StarterPack.ReadJson. Any field whose key is absent from the JSON
			/// stays null.
			/// </summary>
			public static StarterPackDists ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var obj = new StarterPackDists();

				while (reader.Read())
				{
					switch (reader.TokenType)
					{
						case JsonToken.PropertyName:
						switch (reader.Value.ToString())
						{
							case "Players":				obj.Players				= GrabBag<PlayerType>.ReadJson(reader, objectType, existingValue, serializer); break;
							case "PlayerOverrides":		obj.PlayerOverrides		= TeamSlotTypesDict<RandomTeamOverride>.ReadJson(reader, objectType, existingValue, serializer, null); break;
							// PlayerIdsList has no ReadJson of its own, so the list helper
							// receives null where other calls pass an element reader.
							case "DefinedPlayers":		obj.DefinedPlayers		= JsonDeserializer.DeserializeList<PlayerIdsList>(reader, objectType, existingValue, serializer, null); break;
							default:					reader.Skip(); break;
						}
						break;

						case JsonToken.EndObject:
						goto ExitReadJson;
					}
				}

			ExitReadJson:
				return obj;
			}
		}

		/// <summary>
		/// Card lists for the starter pack, read as a list of PlayerRole values.
		/// </summary>
		public class StarterPackCards
		{
			public List<PlayerRole>					Players;

			public static StarterPackCards ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var obj = new StarterPackCards();

				while (reader.Read())
				{
					switch (reader.TokenType)
					{
						case JsonToken.PropertyName:
						switch (reader.Value.ToString())
						{
							case "Players":						obj.Players						= JsonDeserializer.DeserializeList<PlayerRole>(reader, objectType, existingValue, serializer); break;
							default:							reader.Skip(); break;
						}
						break;

						case JsonToken.EndObject:
						goto ExitReadJson;
					}
				}

			ExitReadJson:
				return obj;
			}
		}
	}

	/// <summary>
	/// Generation parameters for player cards at one rank. Most values are GaussianParams; two are
	/// plain integer level counts.
	/// </summary>
	public class PlayerCardGenData
	{
		public GaussianParams		TotalStartingSkillPoints;

		public GaussianParams		TotalPotentialSkillGrowth;

		public int					TotalPotentialLevels;

		public GaussianParams		EvolutionBonusLow;

		public GaussianParams		EvolutionBonusHigh;

		public GaussianParams		EvolutionPotentialLow;

		public GaussianParams		EvolutionPotentialHigh;

		public int					EvolvedBonusLevels;

		/// <summary>
		/// Used by ReadJson. Fields stay at their defaults until their JSON keys are read.
		/// </summary>
		public PlayerCardGenData()
		{ }

		/// <summary>
		/// Sets only the two level counts; all GaussianParams fields keep their defaults.
		/// </summary>
		public PlayerCardGenData(int totalPotentialLevels, int evolvedBonusLevels)
		{
			TotalPotentialLevels	= totalPotentialLevels;
			EvolvedBonusLevels		= evolvedBonusLevels;
		}

		/// <summary>
		/// Integer keys that are absent leave TotalPotentialLevels or EvolvedBonusLevels at 0.
		/// GaussianParams keys are read by that type's own nested reader.
		/// </summary>
		public static PlayerCardGenData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = new PlayerCardGenData();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
					switch (reader.Value.ToString())
					{
						case "TotalStartingSkillPoints":		obj.TotalStartingSkillPoints		= GaussianParams.ReadJson(reader, objectType, existingValue, serializer); break;
						case "TotalPotentialSkillGrowth":		obj.TotalPotentialSkillGrowth		= GaussianParams.ReadJson(reader, objectType, existingValue, serializer); break;
						case "TotalPotentialLevels":			obj.TotalPotentialLevels			= JsonDeserializer.DeserializeValue<int>(reader); break;
						case "EvolutionBonusLow":				obj.EvolutionBonusLow				= GaussianParams.ReadJson(reader, objectType, existingValue, serializer); break;
						case "EvolutionBonusHigh":				obj.EvolutionBonusHigh				= GaussianParams.ReadJson(reader, objectType, existingValue, serializer); break;
						case "EvolutionPotentialLow":			obj.EvolutionPotentialLow			= GaussianParams.ReadJson(reader, objectType, existingValue, serializer); break;
						case "EvolutionPotentialHigh":			obj.EvolutionPotentialHigh			= GaussianParams.ReadJson(reader, objectType, existingValue, serializer); break;
						case "EvolvedBonusLevels":				obj.EvolvedBonusLevels				= JsonDeserializer.DeserializeValue<int>(reader); break;
						default:								reader.Skip(); break;
					}
					break;

					case JsonToken.EndObject:
					goto ExitReadJson;
				}
			}

		ExitReadJson:
			return obj;
		}
	}

	/// <summary>
	/// Generation parameters for ability cards, holding a single GaussianParams for the level.
	/// </summary>
	public class AbilityCardGenData
	{
		public GaussianParams		Level;

		public static AbilityCardGenData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = new AbilityCardGenData();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
					switch (reader.Value.ToString())
					{
						case "Level":					obj.Level			= GaussianParams.ReadJson(reader, objectType, existingValue, serializer); break;
						default:						reader.Skip(); break;
					}
					break;

					case JsonToken.EndObject:
					goto ExitReadJson;
				}
			}

		ExitReadJson:
			return obj;
		}
	}

	/// <summary>
	/// Card generation settings for player and ability cards, each keyed by ItemRanksDict.
	/// </summary>
	public class CardGenData
	{
		public ItemRanksDict<PlayerCardGenData>		Player;
		public ItemRanksDict<AbilityCardGenData>	Ability;

		public CardGenData()
		{ }

		public CardGenData(ItemRanksDict<PlayerCardGenData> player)
		{
			Player = player;
		}

		/// <summary>
		/// Each ItemRanksDict reader is handed the per-entry reader for its element type,
		/// PlayerCardGenData.ReadJson or AbilityCardGenData.ReadJson.
		/// </summary>
		public static CardGenData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = new CardGenData();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
					switch (reader.Value.ToString())
					{
						case "Player":		obj.Player = ItemRanksDict<PlayerCardGenData>.ReadJson(reader, objectType, existingValue, serializer, PlayerCardGenData.ReadJson); break;
						case "Ability":		obj.Ability = ItemRanksDict<AbilityCardGenData>.ReadJson(reader, objectType, existingValue, serializer, AbilityCardGenData.ReadJson); break;
						default:			reader.Skip(); break;
					}
					break;

					case JsonToken.EndObject:
					goto ExitReadJson;
				}
			}

		ExitReadJson:
			return obj;
		}
	}

#region CardPacksData

	/// <summary>
	/// The attribute makes Newtonsoft route every serialize and deserialize call for this type
	/// through CardPacksDataConverter, which forwards to the static methods below.
	/// </summary>
	[JsonConverter(typeof(CardPacksDataConverter))]
	public class CardPacksData
	{
		public StarterPack					StarterPack;

		public CardGenData					Cards;

		/// <summary>
		/// Pack generation data keyed by string. Each value is read with CardPackGenData.ReadJson.
		/// </summary>
		public hhDictionary<string, CardPackGenData>	Packs;

		public CardPacksData()
		{ }

		public CardPacksData(CardGenData cards)
		{
			Cards					= cards;
		}

		/// <summary>
		/// Reads its three fields in any order. Called by the converter with the reader on this
		/// object's StartObject token.
		/// </summary>
		public static CardPacksData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = new CardPacksData();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
					switch (reader.Value.ToString())
					{
						// The type is named with its namespace because this class also has a field
						// called StarterPack.
						case "StarterPack":		obj.StarterPack = SportsData.StarterPack.ReadJson(reader, objectType, existingValue, serializer); break;
						case "Cards":			obj.Cards		= CardGenData.ReadJson(reader, objectType, existingValue, serializer); break;
						// The helper builds the hhDictionary type directly and uses
						// CardPackGenData.ReadJson for each value.
						case "Packs":			obj.Packs		= JsonDeserializer.DeserializeDictionaryType<hhDictionary<string, CardPackGenData>, string, CardPackGenData>(reader, objectType, existingValue, serializer, CardPackGenData.ReadJson); break;
						default:				reader.Skip(); break;
					}
					break;

					case JsonToken.EndObject:
					goto ExitReadJson;
				}
			}

		ExitReadJson:
			return obj;
		}

		/// <summary>
		/// Always writes all three properties in a fixed order, StarterPack, Cards and then Packs,
		/// even when a field is null. ReadJson does not depend on that order. The nested values are
		/// written by the serializer's normal serialization, not by hand-written code.
		/// </summary>
		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
				return;
			}

			var typedValue = (CardPacksData)value;

			writer.WriteStartObject();
			writer.WritePropertyName("StarterPack"); 
			serializer.Serialize(writer, typedValue.StarterPack);
			writer.WritePropertyName("Cards");
			serializer.Serialize(writer, typedValue.Cards);
			writer.WritePropertyName("Packs");
			serializer.Serialize(writer, typedValue.Packs);
			writer.WriteEndObject();
		}
	}

	/// <summary>
	/// Connects Newtonsoft's converter pipeline to CardPacksData's static read and write methods.
	/// </summary>
	public class CardPacksDataConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			CardPacksData.WriteJson(writer, value, serializer);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// A JSON null is turned into a null result here. CardPacksData.ReadJson would
			// otherwise build an empty object and keep calling Read on the tokens after the null.
			if (reader.TokenType == JsonToken.Null)
				return null;
			return CardPacksData.ReadJson(reader, objectType, existingValue, serializer);
		}

		public override bool CanConvert(Type objectType)
		{
			// IsAssignableFrom also accepts types derived from CardPacksData.
			return typeof(CardPacksData).IsAssignableFrom(objectType);
		}
	}

#endregion CardPacksData

}

namespace SportsData.ClientDisplay
{
	/// <summary>
	/// A display offer: two strings and an OfferStat, each read as a single value.
	/// </summary>
	public class Offer
	{
		public string				Screen;
		public string				Condition;
		public OfferStat			Stat;

		public static Offer ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = new Offer();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
					switch (reader.Value.ToString())
					{
						case "Screen":			obj.Screen				= JsonDeserializer.DeserializeValue<string>(reader); break;
						case "Condition":		obj.Condition			= JsonDeserializer.DeserializeValue<string>(reader); break;
						case "Stat":			obj.Stat				= JsonDeserializer.DeserializeValue<OfferStat>(reader); break;
						default:				reader.Skip(); break;
					}
					break;

					case JsonToken.EndObject:
					goto ExitReadJson;
				}
			}

		ExitReadJson:
			return obj;
		}
	}

	/// <summary>
	/// Card colors for one rank. Each color is a list of byte values with no fixed length set here.
	/// </summary>
	public class CardColors
	{
		public List<byte>	BackgroundStart;
		public List<byte>	BackgroundEnd;
		public List<byte>	ForegroundStart;
		public List<byte>	ForegroundEnd;
		public List<byte>	ForegroundTopStart;
		public List<byte>	ForegroundTopEnd;
		public List<byte>	StatStart;
		public List<byte>	StatEnd;
		public List<byte>	StatBacking;
		public List<byte>	NameColor;
		public List<byte>	RankColor;
		public List<byte>	CardCatalogBacking;
		public List<byte>	MVPBackgroundStart;
		public List<byte>	MVPBackgroundEnd;
		public List<byte>   GradientStart;
		public List<byte>   GradientEnd;
		public List<byte>	StateColorBacking;
		public List<byte>	BoostBottom;
		
		/// <summary>
		/// Cases are matched by key name, so their order differs from the field declarations
		/// without effect. A color whose key is missing stays null.
		/// </summary>
		public static CardColors ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = new CardColors();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
					switch (reader.Value.ToString())
					{
						case "BackgroundStart":		    obj.BackgroundStart		    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "BackgroundEnd":		    obj.BackgroundEnd		    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "ForegroundStart":		    obj.ForegroundStart		    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "ForegroundEnd":		    obj.ForegroundEnd		    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "StatStart":			    obj.StatStart			    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "StatEnd":				    obj.StatEnd				    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "CardCatalogBacking":	    obj.CardCatalogBacking	    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "ForegroundTopStart":	    obj.ForegroundTopStart	    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "ForegroundTopEnd":	    obj.ForegroundTopEnd	    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "StatBacking":			    obj.StatBacking			    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "NameColor":			    obj.NameColor			    = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "RankColor":                obj.RankColor                 = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "MVPBackgroundStart":       obj.MVPBackgroundStart        = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "MVPBackgroundEnd":         obj.MVPBackgroundEnd          = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "GradientStart":			obj.GradientStart			= JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "GradientEnd":				obj.GradientEnd				= JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "StateColorBacking":       obj.StateColorBacking       = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						case "BoostBottom":             obj.BoostBottom             = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer); break;
						default:								reader.Skip(); break;
					}
					break;

					case JsonToken.EndObject:
					goto ExitReadJson;
				}
			}

		ExitReadJson:
			return obj;
		}
	}

	/// <summary>
	/// Card display data holding color sets keyed by ItemRanksDict, with CardColors.ReadJson passed
	/// in as the per-entry reader.
	/// </summary>
	public class Cards
	{
		public ItemRanksDict<CardColors>	Colors;

		public static Cards ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = new Cards();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
					switch (reader.Value.ToString())
					{
						case "Colors":				obj.Colors = ItemRanksDict<CardColors>.ReadJson(reader, objectType, existingValue, serializer, CardColors.ReadJson); break;
						default:					reader.Skip(); break;
					}
					break;

					case JsonToken.EndObject:
					goto ExitReadJson;
				}
			}

		ExitReadJson:
			return obj;
		}
	}

	/// <summary>
	/// Has no ReadJson of its own. The list helper in CurrencyVisualEntries fills it without an
	/// element reader.
	/// </summary>
	public class CurrencyVisualEntry
	{
		public int Amount;
		public string SpriteName;
	}

	/// <summary>
	/// An atlas name plus the list of currency entries drawn from that atlas.
	/// </summary>
	public class CurrencyVisualEntries
	{
		public string AtlasName;
		public List<CurrencyVisualEntry> Entries;

		/// <summary>
		/// Entries and AtlasName may come in either order. Both stay null if they are absent.
		/// </summary>
		public static CurrencyVisualEntries ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = new CurrencyVisualEntries();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
					switch (reader.Value.ToString())
					{
						case "Entries":				obj.Entries = JsonDeserializer.DeserializeList<CurrencyVisualEntry>(reader, objectType, existingValue, serializer); break;
						case "AtlasName":			obj.AtlasName = JsonDeserializer.DeserializeValue<string>(reader); break;
						default:					reader.Skip(); break;
					}
					break;

					case JsonToken.EndObject:
					goto ExitReadJson;
				}
			}

			ExitReadJson:
			return obj;
		}
	}

	/// <summary>
	/// Play-mode prefab settings: a string-to-int dictionary and two default button names.
	/// </summary>
	public class PlayModePrefabData
	{
		public hhDictionary<string, int> PrefabPriorityDict;
		public string HomeButtonDefault;
		public string SplashButtonDefault;

		public static PlayModePrefabData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = new PlayModePrefabData();

			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
					switch (reader.Value.ToString())
					{
						// The braces around each case body only add a scope. The dictionary helper
						// receives null in place of a value reader.
						case "PrefabPriorityDict":  { obj.PrefabPriorityDict = JsonDeserializer.DeserializeDictionaryType<hhDictionary<string, int>, string, int>(reader, objectType, existingValue, serializer, null); } break;
						case "HomeButtonDefault":	{ obj.HomeButtonDefault = JsonDeserializer.DeserializeValue<string>(reader); } break;
						case "SplashButtonDefault":	{ obj.SplashButtonDefault = JsonDeserializer.DeserializeValue<string>(reader); } break;
						default:					{ reader.Skip(); } break;
					}
					break;

					case JsonToken.EndObject:
					goto ExitReadJson;
				}
			}

		ExitReadJson:
			return obj;
		}
	}
}
