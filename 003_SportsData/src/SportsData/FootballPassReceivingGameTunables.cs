/*
 * Holds the tuning numbers for the pass-receiving football game and builds them from one JSON
 * object. The static ReadJson creates an empty instance, walks the object's property names, and
 * sends each known key to the JsonDeserializer helper that fits the field: a single value, a list
 * copied into an array, or a TargetTypes-keyed dictionary. Unknown keys are skipped. A field whose
 * key never appears keeps its default: zero for floats, null for arrays and the dictionary.
 */
using SportsData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SportsData {
	/// <summary>
	/// Nothing in this class checks ranges, so a negative time or a min above its max is stored
	/// exactly as given.
	/// </summary>
	[JsonObject]
	public class FootballPassReceivingGameTunables {
		public float AttemptTimeOutTime;

		public float IntroTime;

		public float PassReceiverSpeed;
		/// <summary>
		/// The Min and Max separations are read as independent keys with no ordering check. Their
		/// JSON keys must use this same spelling, because matching is an exact, case-sensitive
		/// string comparison.
		/// </summary>
		public float PassReceiverMinSeperation;
		public float PassReceiverMaxSeperation;
		public float PassReceiverBallSpeed;

		public float CatchCutsceneTimeAfterCatch;

		public float FeedbackCloseToTargetThreshold;
		public float FeedbackPerfectThreshold;

		public float BonusTargetsSideOffset;
		public float MinTimeToTarget;
		public float TimeBallIsOffscreen;
		/// <summary>
		/// Stays null unless the JSON has a TimeTargetOn key. A TargetTypes value absent from the
		/// JSON has no entry, so an indexer lookup for it throws KeyNotFoundException.
		/// </summary>
		public Dictionary<TargetTypes, float> TimeTargetOn;

		public float LeadDistance;
		public float BallLaunchSpeed;
		public float TargetDistance;
		public float BallKnockdownForce;

		/// <summary>
		/// Each float[] takes whatever element count the JSON array has. No length is checked here,
		/// so code that indexes these as fixed-size vectors depends on the data.
		/// </summary>
		public float[] BallLaunchPosition;
		public float[] BallLaunchPositionOffset;
		public float[] BallLaunchTargetOffset;
		public float[] CameraStartPosition;
		public float[] CameraLookAtOffset;

		public float[] IntroCameraOffset;
		public float[] IntroCameraLookAtOffset;

		public FootballPassReceivingGameTunables() {
		}

		/// <summary>
		/// The loop advances token by token and ends on the first EndObject it reads, or when Read
		/// returns false; in the second case the partly filled instance is still returned. It
		/// relies on each helper and on Skip consuming a property's whole value, since any leftover
		/// nested EndObject would end the loop early.
		/// </summary>
		public static FootballPassReceivingGameTunables ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
			var self = new FootballPassReceivingGameTunables();

			// read the json stream unrtil we don't have anything left or we reach the end of the object.
			while( reader.Read() && reader.TokenType != JsonToken.EndObject ) {
				if( reader.TokenType == JsonToken.PropertyName ) {
					// A repeated key is handled again, so its later value overwrites the earlier
					// one.
					switch( reader.Value.ToString() ) {
						case "AttemptTimeOutTime":
							self.AttemptTimeOutTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "IntroTime":
							self.IntroTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "PassReceiverSpeed":
							self.PassReceiverSpeed = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "PassReceiverMinSeperation":
							self.PassReceiverMinSeperation = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "PassReceiverMaxSeperation":
							self.PassReceiverMaxSeperation = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "PassReceiverBallSpeed":
							self.PassReceiverBallSpeed = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "CatchCutsceneTimeAfterCatch":
							self.CatchCutsceneTimeAfterCatch = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "FeedbackCloseToTargetThreshold":
							self.FeedbackCloseToTargetThreshold = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "FeedbackPerfectThreshold":
							self.FeedbackPerfectThreshold = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "BonusTargetsSideOffset":
							self.BonusTargetsSideOffset = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "MinTimeToTarget":
							self.MinTimeToTarget = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TimeBallIsOffscreen":
							self.TimeBallIsOffscreen = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TimeTargetOn":
							// The objectType, existingValue and serializer handed to ReadJson are
							// forwarded unchanged to the collection helpers.
							self.TimeTargetOn = JsonDeserializer.DeserializeDictionaryType<Dictionary<TargetTypes, float>, TargetTypes, float>( reader, objectType, existingValue, serializer );
							break;

						case "LeadDistance":
							self.LeadDistance = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "BallLaunchSpeed":
							self.BallLaunchSpeed = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TargetDistance":
							self.TargetDistance = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "BallKnockdownForce":
							self.BallKnockdownForce = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "BallLaunchPosition":
							// ToArray copies the deserialized items into a new array, which the
							// field then holds.
							self.BallLaunchPosition = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "BallLaunchPositionOffset":
							self.BallLaunchPositionOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "BallLaunchTargetOffset":
							self.BallLaunchTargetOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CameraStartPosition":
							self.CameraStartPosition = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CameraLookAtOffset":
							self.CameraLookAtOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "IntroCameraOffset":
							self.IntroCameraOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "IntroCameraLookAtOffset":
							self.IntroCameraLookAtOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						default:
							// Skip on a PropertyName token moves past that property's entire
							// value, including nested objects or arrays, which keeps the loop
							// aligned on the next key.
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
