/*
 * Holds the tap-tackling tunables and reads them from a JSON object. ReadJson creates an empty
 * instance and, for each property name, routes the value to a JsonDeserializer helper according to
 * the field's shape. Floats go via DeserializeValue, int and float arrays via DeserializeList and
 * ToArray, and maps keyed by DifficultyLevel or TargetTypes via DeserializeDictionaryType. The
 * switch order differs from the field order, which has no effect because dispatch is by key name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace SportsData {
	[JsonObject]
	public class TacklingGameTunables {
		/// <summary>
		/// XMin and XMax, like the Tap min/max fields below, are stored as read, with no check that
		/// min stays below max.
		/// </summary>
		public float XMin;
		public float XMax;
		public float TapTimeToSlowTime;
		public float PlayerTacklerBuffer;

		public float TapTargetZOffset;
		public float TapTargetMinHeight;
		public float TapTargetMaxHeight;
		public float TargetMaxXVariance;

		public float TapTargetXOffset;

		//New Target Behavior
		public float TargetMomentScale;

		public float BonusTargetsSideOffset;
		public float TapMinTimeToTargetOn;

		// New Tackling Target Placement
		public float TapRunnerDistance;
		/// <summary>
		/// TapMinNumTargets and TapMaxNumTargets are int arrays read with
		/// DeserializeList&lt;int&gt;. Their lengths come from the JSON, and nothing here makes the
		/// two match.
		/// </summary>
		public int[] TapMinNumTargets;
		public int[] TapMaxNumTargets;
		/// <summary>
		/// Keyed by DifficultyLevel, unlike TimeTargetOn and TapTargetSpeeds, which are keyed by
		/// TargetTypes. Each of the three stays null if its key is absent.
		/// </summary>
		public Dictionary<DifficultyLevel, float> TapTargetScaleVsMovePercent;
		public float[] TapTargetMinScale;
		public float[] TapTargetMaxScaleSpeed;

		public Dictionary<TargetTypes, float> TimeTargetOn;
		/// <summary>
		/// Each TargetTypes entry holds a float list of any length. The reader does not fix a
		/// count.
		/// </summary>
		public Dictionary<TargetTypes, List<float>> TapTargetSpeeds;

		public float TapMaxSlowTime;
		public float TapFeedbackTime;

		public float[] TapCameraOffset;
		public float[] TapCameraLookAtOffset;

		public TacklingGameTunables() {
		}

		/// <summary>
		/// Like the other tunables readers, it returns the instance when the object closes or the
		/// stream ends, so a truncated stream yields a partly filled object.
		/// </summary>
		public static TacklingGameTunables ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
			var self = new TacklingGameTunables();

			// read the json stream unrtil we don't have anything left or we reach the end of the object.
			while( reader.Read() && reader.TokenType != JsonToken.EndObject ) {
				if( reader.TokenType == JsonToken.PropertyName ) {
					// A key not listed here has its whole value skipped by the default branch.
					switch( reader.Value.ToString() ) {
						case "XMin":
							self.XMin = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "XMax":
							self.XMax = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapTimeToSlowTime":
							self.TapTimeToSlowTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "PlayerTacklerBuffer":
							self.PlayerTacklerBuffer = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapTargetZOffset":
							self.TapTargetZOffset = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapTargetMinHeight":
							self.TapTargetMinHeight = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapTargetMaxHeight":
							self.TapTargetMaxHeight = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TargetMaxXVariance":
							self.TargetMaxXVariance = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapTargetXOffset":
							self.TapTargetXOffset = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TargetMomentScale":
							self.TargetMomentScale = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "BonusTargetsSideOffset":
							self.BonusTargetsSideOffset = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapMinNumTargets":
							// ToArray turns the helper's list into a new int[] so the result
							// matches the field's type.
							self.TapMinNumTargets = JsonDeserializer.DeserializeList<int>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "TapMaxNumTargets":
							self.TapMaxNumTargets = JsonDeserializer.DeserializeList<int>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "TapTargetScaleVsMovePercent":
							self.TapTargetScaleVsMovePercent = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, float>, DifficultyLevel, float>( reader, objectType, existingValue, serializer );
							break;

						case "TapTargetMinScale":
							self.TapTargetMinScale = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "TapTargetMaxScaleSpeed":
							self.TapTargetMaxScaleSpeed = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "TapTargetSpeeds":
							self.TapTargetSpeeds = JsonDeserializer.DeserializeDictionaryType<Dictionary<TargetTypes, List<float>>, TargetTypes, List<float>>( reader, objectType, existingValue, serializer );
							break;

						case "TimeTargetOn":
							// The order of keys in the JSON decides nothing: each key is handled
							// when met, and a repeated key overwrites the earlier value.
							self.TimeTargetOn = JsonDeserializer.DeserializeDictionaryType<Dictionary<TargetTypes, float>, TargetTypes, float>( reader, objectType, existingValue, serializer );
							break;

						case "TapMinTimeToTargetOn":
							self.TapMinTimeToTargetOn = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapMaxSlowTime":
							self.TapMaxSlowTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapFeedbackTime":
							self.TapFeedbackTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapRunnerDistance":
							self.TapRunnerDistance = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapCameraOffset":
							// The camera arrays keep the JSON array's length unchanged; nothing
							// pads or trims them.
							self.TapCameraOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "TapCameraLookAtOffset":
							self.TapCameraLookAtOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						default:
							reader.Skip();
							break;
					}
				}
				else {
					if( reader.TokenType == JsonToken.EndObject )
						break;
				}
			}

			return self;
		}
	}
}
