/*
 * Holds client display settings and converts them to and from JSON by hand: card and currency
 * visual tables, notification and timing values, colour lists, screen limits and URL strings. The
 * class attribute sends every serialization of this type through ClientDisplayDataConverter. That
 * converter turns a JSON null into a null result and otherwise calls the static ReadJson or
 * WriteJson here. ReadJson builds a fresh instance and fills fields by property name, so field
 * initializers act as defaults for anything the JSON leaves out. WriteJson emits every field under
 * the name ReadJson expects, so its output reads back regardless of property order.
 * GetCurrencyVisual then picks an atlas and sprite for a currency amount from the loaded
 * CurrencyDict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dortelor.tech;
using Newtonsoft.Json;
using UnityEngine;

namespace SportsData
{
	/// <summary>
	/// With the converter attached to the class, Newtonsoft uses it whenever this type is read or
	/// written, including when it is nested in another object or passed to serializer.Serialize.
	/// </summary>
	[JsonConverter(typeof(ClientDisplayDataConverter))]
	public class ClientDisplayData
	{
		/// <summary>
		/// Typed dictionary from InventoryItemType to ClientDisplay.Cards. Its ReadJson hands the
		/// reader to the shared dictionary helper and passes Cards.ReadJson as the helper's
		/// instantiate method.
		/// </summary>
		public class InventoryItemCardDict : hhDictionary<InventoryItemType, ClientDisplay.Cards>
		{
			public static InventoryItemCardDict ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
				=> JsonDeserializer.DeserializeDictionaryType<InventoryItemCardDict, InventoryItemType, ClientDisplay.Cards>(reader, objectType, existingValue, serializer, new JsonDeserializer.InstantiateMethod(ClientDisplay.Cards.ReadJson));
		}

		/// <summary>
		/// Typed dictionary from CurrencyType to currency visual entries. It is built the same way
		/// as the card dictionary, with CurrencyVisualEntries.ReadJson passed to the helper.
		/// </summary>
		public class CurrencyVisualsDict : hhDictionary<CurrencyType, ClientDisplay.CurrencyVisualEntries>
		{
			public static CurrencyVisualsDict ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
				=> JsonDeserializer.DeserializeDictionaryType<CurrencyVisualsDict, CurrencyType, ClientDisplay.CurrencyVisualEntries>(reader, objectType, existingValue, serializer, new JsonDeserializer.InstantiateMethod(ClientDisplay.CurrencyVisualEntries.ReadJson));
		}

		/// <summary>
		/// Per-currency atlas name and sprite thresholds used by GetCurrencyVisual. That method
		/// indexes this field directly, so it must be loaded before the call.
		/// </summary>
		public CurrencyVisualsDict CurrencyDict;
		public ClientDisplay.PlayModePrefabData PlayModePrefabs;

		/// <summary>
		/// Defaults such as 22 survive only when the JSON omits the property. ReadJson starts from
		/// a new instance and overwrites only the fields it finds.
		/// </summary>
		public int MaximumCards = 22;
		public InventoryItemCardDict CardsDict;
		public int BeforeQuickMatchEnds = 3600; // (secs)
		public int CombineNotificationTime = 43200; // (secs)
		public int TrainNotificationTime = 28800; // (secs)
		public int TimedOfferNotificationTime = 7200; // (secs)
		public float TransactionSyncTimeSeconds = 60f;
		public byte ShowBadges = 1; // bitfield

		//New Breadcrumbs
		public List<byte> BreadcrumbDefaultColor;
		public List<byte> BreadcrumbHighlightColor;
		public List<byte> BreadcrumbBadgeColor;

		/// <summary>
		/// These scales and flags have no initializer, so an omitted property leaves them at 0 or
		/// false.
		/// </summary>
		public float BreadcrumbDefaultScale;
		public float BreadcrumbBadgeScale;
		public bool BreadcrumbHaptics;
		public bool ShowPushNotificationPermissionPrompt;

		//Store
		public ClientDisplay.Offer StoreOffer;

		//Quick Match
		public List<int> TeamRatingImprovementLevels;
		public List<int> TeamRatingDecreasementLevels;

		//TopMenu
		public int TopMenuStandardCurrencyMaxDigits;
		public int TopMenuPremiumCurrencyMaxDigits;

		//Colors
		public List<byte> TournamentStatBoostColor;
		public List<byte> EvolvedStatColor;
		public List<byte> EnergyRegularPadColor;
		public List<byte> EnergyEventPadColor;
		public List<byte> CurrencyGoldPadColor;
		public List<byte> CurrencyBucksPadColor;
		public List<byte> InfoPanelNumberColor;

		//Player Info
		public float TournamentRewardPreviewScale;
		public float CardSellWaitTime = 0.5f; //Time between selecting a card and sell animation so pack can animate in

		public int MaxSelectedCards = 20; //Max number of cards that can be selected from player info screen at the same time

		public float PrematchTimeout = 30f;			

		//FEEDBACK
		public string JiraUrl;
		public string JiraLoginName;
		public string JiraLoginPassword;
		/// <summary>
		/// The type CurrencyDict is read as a dictionary from CurrencyType to int. It is not the
		/// type of the field named CurrencyDict above, which holds a CurrencyVisualsDict.
		/// </summary>
		public CurrencyDict FacebookLoginReward;
		public string FacebookPageUrl;
		public string FAQUrl;
		public string PrivacyPolicyUrl;
		public string TermsOfUseUrl;
		public string DortelorUrl;

		public bool SyncTransforms;

		/// <summary>
		/// Scans the currency's threshold entries in stored order and takes the sprite of the first
		/// entry whose Amount is at least amount. For example, with thresholds 10, 100 and 1000 in
		/// that order, an amount of 50 gives the sprite of the 100 entry. An amount of 5000 matches
		/// nothing, so the last entry's sprite is used. Nothing here sorts the list, so the result
		/// depends on the stored order.
		/// </summary>
		public void GetCurrencyVisual(CurrencyType currencyType, int amount, out string atlasName, out string spriteName)
		{
			// Starting empty lets the IsNullOrEmpty test below detect that no threshold matched.
			spriteName = string.Empty;
			// CurrencyDict must be loaded and hold an entry for currencyType before this lookup.
			var entries = CurrencyDict[currencyType];

			atlasName = entries.AtlasName;
			var visualThresholds = entries.Entries;

			foreach (var entry in visualThresholds)
			{
				if (amount <= entry.Amount)
				{
					spriteName = entry.SpriteName;
					break;
				}
			}
			// This fallback also fires when the matching entry's SpriteName is null or empty. Such
			// an entry therefore yields the last sprite rather than an empty name.
			if (string.IsNullOrEmpty(spriteName))
			{
				// Last() throws InvalidOperationException when Entries is empty, so every currency
				// needs at least one entry.
				spriteName = visualThresholds.Last().SpriteName;
			}
		}

		/// <summary>
		/// Expects the reader on this object's StartObject token, where Newtonsoft leaves it when
		/// calling a converter. Each Read moves to the next property name, and the matching case
		/// reads that property's value. The EndObject case closes this object only because every
		/// case consumes its whole value, nested objects and lists included, before the loop reads
		/// again. If the input ends before the closing brace, the partly filled instance is still
		/// returned.
		/// </summary>
		public static ClientDisplayData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// A fresh instance means the field initializers supply defaults for properties absent
			// from the JSON.
			ClientDisplayData o = new ClientDisplayData();
			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
						// Names are matched by exact, case-sensitive comparison, so a property
						// with different casing falls into default and is skipped.
						string propertyName = reader.Value.ToString();
						switch (propertyName)
						{
							case "MaximumCards":
								o.MaximumCards = JsonDeserializer.DeserializeValue<int>(reader);
								break;
							case "BeforeQuickMatchEnds":
								o.BeforeQuickMatchEnds = JsonDeserializer.DeserializeValue<int>(reader);
								break;
							case "TransactionSyncTimeSeconds":
								o.TransactionSyncTimeSeconds = JsonDeserializer.DeserializeValue<float>(reader);
								break;
							case "ShowBadges":
								o.ShowBadges = JsonDeserializer.DeserializeValue<byte>(reader);
								break;
							case "CardsDict":
								// Nested readers receive the outer call's objectType,
								// existingValue and serializer unchanged, as they were received
								// here.
								o.CardsDict = InventoryItemCardDict.ReadJson(reader, objectType, existingValue, serializer);
								break;
							case "CurrencyDict":
								o.CurrencyDict = ClientDisplayData.CurrencyVisualsDict.ReadJson(reader, objectType, existingValue, serializer);
								break;
							case "PlayModePrefabs":
								o.PlayModePrefabs = ClientDisplay.PlayModePrefabData.ReadJson(reader, objectType, existingValue, serializer);
								break;
							case "CombineNotificationTime":
								o.CombineNotificationTime = JsonDeserializer.DeserializeValue<int>(reader);
								break;
							case "TrainNotificationTime":
								o.TrainNotificationTime = JsonDeserializer.DeserializeValue<int>(reader);
								break;
							case "TimedOfferNotificationTime":
								o.TimedOfferNotificationTime = JsonDeserializer.DeserializeValue<int>(reader);
								break;
							case "BreadcrumbDefaultColor":
								o.BreadcrumbDefaultColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
								break;
							case "BreadcrumbHighlightColor":
								o.BreadcrumbHighlightColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
								break;
							case "BreadcrumbBadgeColor":
								o.BreadcrumbBadgeColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
								break;
							case "BreadcrumbDefaultScale":
								o.BreadcrumbDefaultScale = JsonDeserializer.DeserializeValue<float>(reader);
								break;
							case "BreadcrumbBadgeScale":
								o.BreadcrumbBadgeScale = JsonDeserializer.DeserializeValue<float>(reader);
								break;
							case "BreadcrumbHaptics":
								o.BreadcrumbHaptics = JsonDeserializer.DeserializeValue<bool>(reader);
								break;
							case "ShowPushNotificationPermissionPrompt":
								o.ShowPushNotificationPermissionPrompt = JsonDeserializer.DeserializeValue<bool>(reader);
								break;
							case "StoreOffer":
								o.StoreOffer = ClientDisplay.Offer.ReadJson(reader, objectType, existingValue, serializer);
								break;
							case "TeamRatingImprovementLevels":
								o.TeamRatingImprovementLevels = JsonDeserializer.DeserializeList<int>(reader, objectType, existingValue, serializer);
								break;
							case "TeamRatingDecreasementLevels":
								o.TeamRatingDecreasementLevels = JsonDeserializer.DeserializeList<int>(reader, objectType, existingValue, serializer);
								break;
							case "TopMenuStandardCurrencyMaxDigits":
								o.TopMenuStandardCurrencyMaxDigits = JsonDeserializer.DeserializeValue<int>(reader);
								break;
							case "TopMenuPremiumCurrencyMaxDigits":
								o.TopMenuPremiumCurrencyMaxDigits = JsonDeserializer.DeserializeValue<int>(reader);
								break;
							case "TournamentStatBoostColor":
								o.TournamentStatBoostColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
								break;
							case "EvolvedStatColor":
								o.EvolvedStatColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
								break;
							case "EnergyRegularPadColor":
								o.EnergyRegularPadColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
								break;
							case "EnergyEventPadColor":
								o.EnergyEventPadColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
								break;
							case "CurrencyGoldPadColor":
								o.CurrencyGoldPadColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
								break;
							case "CurrencyBucksPadColor":
								o.CurrencyBucksPadColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
								break;
							case "InfoPanelNumberColor":
								o.InfoPanelNumberColor = JsonDeserializer.DeserializeList<byte>(reader, objectType, existingValue, serializer);
								break;
							case "TournamentRewardPreviewScale":
								o.TournamentRewardPreviewScale = JsonDeserializer.DeserializeValue<float>(reader);
								break;
							case "CardSellWaitTime":
								o.CardSellWaitTime = JsonDeserializer.DeserializeValue<float>(reader);
								break;
							case "MaxSelectedCards":
								o.MaxSelectedCards = JsonDeserializer.DeserializeValue<int>(reader);
								break;
							case "JiraUrl":
								o.JiraUrl = JsonDeserializer.DeserializeValue<string>(reader);
								break;
							case "JiraLoginName":
								o.JiraLoginName = JsonDeserializer.DeserializeValue<string>(reader);
								break;
							case "JiraLoginPassword":
								o.JiraLoginPassword = JsonDeserializer.DeserializeValue<string>(reader);
								break;
							case "FacebookLoginReward":
								// This reward dictionary goes through the generic helper with no
								// per-value reader method, unlike CardsDict and CurrencyDict.
								o.FacebookLoginReward = JsonDeserializer.DeserializeDictionaryType<CurrencyDict, CurrencyType, int>(reader, objectType, existingValue, serializer);
								break;
							case "FacebookPageUrl":
								o.FacebookPageUrl = JsonDeserializer.DeserializeValue<string>(reader);
								break;
							case "FAQUrl":
								o.FAQUrl = JsonDeserializer.DeserializeValue<string>(reader);
								break;
							case "DortelorUrl":
								o.DortelorUrl = JsonDeserializer.DeserializeValue<string>(reader);
								break;
							case "PrematchTimeout":
								o.PrematchTimeout = JsonDeserializer.DeserializeValue<float>(reader);
								break;
							case "TermsOfUseUrl":
								o.TermsOfUseUrl = JsonDeserializer.DeserializeValue<string>(reader);
								break;
							case "PrivacyPolicyUrl":
								o.PrivacyPolicyUrl = JsonDeserializer.DeserializeValue<string>(reader);
								break;
							case "SyncTransforms":
								o.SyncTransforms = JsonDeserializer.DeserializeValue<bool>(reader);
								break;
							default:
								// Skip on a property-name token moves past that property's whole
								// value. Unknown keys, including nested objects and arrays, are
								// therefore ignored without upsetting the loop.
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
		/// Writes one JSON object containing every field under the same name ReadJson recognises. A
		/// null value becomes JSON null instead of an object.
		/// </summary>
		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
				return;
			}

			ClientDisplayData raw = (ClientDisplayData)value;
			// Property order here differs from ReadJson's case order. That is harmless because
			// ReadJson dispatches on names.
			writer.WriteStartObject();

			writer.WritePropertyName("MaximumCards");
			writer.WriteValue(raw.MaximumCards);

			writer.WritePropertyName("CombineNotificationTime");
			writer.WriteValue(raw.CombineNotificationTime);

			writer.WritePropertyName("TrainNotificationTime");
			writer.WriteValue(raw.TrainNotificationTime);

			writer.WritePropertyName("TimedOfferNotificationTime");
			writer.WriteValue(raw.TimedOfferNotificationTime);

			writer.WritePropertyName("BeforeQuickMatchEnds");
			writer.WriteValue(raw.BeforeQuickMatchEnds);

			writer.WritePropertyName("TransactionSyncTimeSeconds");
			writer.WriteValue(raw.TransactionSyncTimeSeconds);

			writer.WritePropertyName("ShowBadges");
			writer.WriteValue(raw.ShowBadges);

			// From here on, values go through serializer.Serialize. The serializer's settings and
			// any converters for the nested types decide their JSON, and null lists or objects are
			// written as null.
			writer.WritePropertyName("CardsDict");
			serializer.Serialize(writer, raw.CardsDict);

			writer.WritePropertyName("CurrencyDict");
			serializer.Serialize(writer, raw.CurrencyDict);

			writer.WritePropertyName("PlayModePrefabs");
			serializer.Serialize(writer, raw.PlayModePrefabs);

			//New Breadcrumb JSON
			writer.WritePropertyName("BreadcrumbDefaultColor");
			serializer.Serialize(writer, raw.BreadcrumbDefaultColor);

			writer.WritePropertyName("BreadcrumbHighlightColor");
			serializer.Serialize(writer, raw.BreadcrumbHighlightColor);

			writer.WritePropertyName("BreadcrumbBadgeColor");
			serializer.Serialize(writer, raw.BreadcrumbBadgeColor);

			writer.WritePropertyName("BreadcrumbDefaultScale");
			serializer.Serialize(writer, raw.BreadcrumbDefaultScale);

			writer.WritePropertyName("BreadcrumbBadgeScale");
			serializer.Serialize(writer, raw.BreadcrumbBadgeScale);

			writer.WritePropertyName("BreadcrumbHaptics");
			serializer.Serialize(writer, raw.BreadcrumbHaptics);

			writer.WritePropertyName("ShowPushNotificationPermissionPrompt");
			serializer.Serialize(writer, raw.ShowPushNotificationPermissionPrompt);

			//Store
			writer.WritePropertyName("StoreOffer");
			serializer.Serialize(writer, raw.StoreOffer);

			//Quick Match
			writer.WritePropertyName("TeamRatingImprovementLevels");
			serializer.Serialize(writer, raw.TeamRatingImprovementLevels);

			writer.WritePropertyName("TeamRatingDecreasementLevels");
			serializer.Serialize(writer, raw.TeamRatingDecreasementLevels);

			//TopMenu
			writer.WritePropertyName("TopMenuStandardCurrencyMaxDigits");
			serializer.Serialize(writer, raw.TopMenuStandardCurrencyMaxDigits);

			writer.WritePropertyName("TopMenuPremiumCurrencyMaxDigits");
			serializer.Serialize(writer, raw.TopMenuPremiumCurrencyMaxDigits);

			//Colors
			writer.WritePropertyName("TournamentStatBoostColor");
			serializer.Serialize(writer, raw.TournamentStatBoostColor);

			writer.WritePropertyName("EvolvedStatColor");
			serializer.Serialize(writer, raw.EvolvedStatColor);

			writer.WritePropertyName("EnergyRegularPadColor");
			serializer.Serialize(writer, raw.EnergyRegularPadColor);

			writer.WritePropertyName("EnergyEventPadColor");
			serializer.Serialize(writer, raw.EnergyEventPadColor);

			writer.WritePropertyName("CurrencyGoldPadColor");
			serializer.Serialize(writer, raw.CurrencyGoldPadColor);

			writer.WritePropertyName("CurrencyBucksPadColor");
			serializer.Serialize(writer, raw.CurrencyBucksPadColor);

			writer.WritePropertyName("InfoPanelNumberColor");
			serializer.Serialize(writer, raw.InfoPanelNumberColor);

			//Player Info
			writer.WritePropertyName("TournamentRewardPreviewScale");
			serializer.Serialize(writer, raw.TournamentRewardPreviewScale);

			writer.WritePropertyName("CardSellWaitTime");
			serializer.Serialize(writer, raw.CardSellWaitTime);

			writer.WritePropertyName("MaxSelectedCards");
			serializer.Serialize(writer, raw.MaxSelectedCards);

			//Feedback
			writer.WritePropertyName("JiraUrl");
			serializer.Serialize(writer, raw.JiraUrl);

			writer.WritePropertyName("JiraLoginName");
			serializer.Serialize(writer, raw.JiraLoginName);

			writer.WritePropertyName("JiraLoginPassword");
			serializer.Serialize(writer, raw.JiraLoginPassword);

			writer.WritePropertyName("FacebookLoginReward");
			serializer.Serialize(writer, raw.FacebookLoginReward);

			writer.WritePropertyName("FacebookPageUrl");
			serializer.Serialize(writer, raw.FacebookPageUrl);

			writer.WritePropertyName("FAQUrl");
			serializer.Serialize(writer, raw.FAQUrl);

			writer.WritePropertyName("PrivacyPolicyUrl");
			serializer.Serialize(writer, raw.PrivacyPolicyUrl);

			writer.WritePropertyName("TermsOfUseUrl");
			serializer.Serialize(writer, raw.TermsOfUseUrl);

			writer.WritePropertyName("DortelorUrl");
			serializer.Serialize(writer, raw.DortelorUrl);

			// Misc
			writer.WritePropertyName("PrematchTimeout");
			serializer.Serialize(writer, raw.PrematchTimeout);

			writer.WritePropertyName("SyncTransforms");
			serializer.Serialize(writer, raw.SyncTransforms);

			writer.WriteEndObject();
		}
	}

	/// <summary>
	/// Connects Newtonsoft to the static methods on ClientDisplayData and is selected through the
	/// attribute on that class.
	/// </summary>
	public class ClientDisplayDataConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			ClientDisplayData.WriteJson(writer, value, serializer);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Without this check, ClientDisplayData.ReadJson would read past the null token. It
			// would consume the enclosing object's later properties and stop at that object's
			// EndObject.
			if (reader.TokenType == JsonToken.Null)
				return null;
			return ClientDisplayData.ReadJson(reader, objectType, existingValue, serializer);
		}


		public override bool CanConvert(Type objectType)
		{
			// IsAssignableFrom also accepts subclasses. They would be read back as the base type,
			// because ReadJson always creates a ClientDisplayData.
			return typeof(ClientDisplayData).IsAssignableFrom(objectType);
		}
	}
}
