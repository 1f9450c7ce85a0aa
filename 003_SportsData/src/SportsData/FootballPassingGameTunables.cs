/*
 * Holds the tunables for the football passing game and fills them from one JSON object. ReadJson
 * creates a blank instance, steps through the object's property names, and hands each recognised
 * key to the JsonDeserializer helper for that field's shape. Scalars go through DeserializeValue,
 * numeric arrays through DeserializeList plus ToArray, and TargetTypes- or DifficultyLevel-keyed
 * maps through DeserializeDictionaryType. Keys not in the switch are skipped whole. Absent keys
 * leave the field at its default: zero, or null for arrays and dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using SportsData;

namespace SportsData {
	[JsonObject]
	public class FootballPassingGameTunables {
		public float AttemptTimeOutTime;
		public float TimeOutAfterSuccess;
		public float TimeToSlowTime;
		public float TimerBounceTime;
		/// <summary>
		/// The four Rhythm values are read as int, unlike the float timings around them. No
		/// relation between StartPos and EndPos, or between MinGap and MaxGap, is checked while
		/// reading.
		/// </summary>
		public int RhythmStartPos;
		public int RhythmEndPos;
		public int RhythmMinGap;
		public int RhythmMaxGap;
		public float RhythmTime;

		public float InitialFOV;
		public float ThrowFOV;

		public float TapMinTimeToTargetOn;
		public float TapMaxSlowTime;
		/// <summary>
		/// Maps each TargetTypes value to a float. A type missing from the JSON has no entry, so an
		/// indexer lookup for it would throw KeyNotFoundException.
		/// </summary>
		public Dictionary<TargetTypes, float> TapTargetTime;
		public float TargetMomentScale;

		public float PassingLaneLowHeight;
		public float PassingLaneSpacing;
		/// <summary>
		/// XMin/XMax and ZMin/ZMax are read as separate keys, with no check that each min is below
		/// its max.
		/// </summary>
		public float XMin;
		public float XMax;
		public float ZMin;
		public float ZMax;
		public float PassSpeed;
		public float TargetsHeight;
		public float Distance;
		public float Angle;
		public float LowHeightKick;

		public float SwipeTimeOutTime;
		public float ThrowAnimateTime;

		public float TutHoldSwipeTime;
		public float TutSwipeTime;

		/// <summary>
		/// Each TargetTypes key maps to a float list of whatever length the JSON gives. Nothing
		/// here fixes the list length.
		/// </summary>
		public Dictionary<TargetTypes, List<float>> TargetMoveSpeedRanges;
		/// <summary>
		/// Keyed by DifficultyLevel. It is read through the same dictionary helper, with
		/// DifficultyLevel as the key type argument.
		/// </summary>
		public Dictionary<DifficultyLevel, float> TargetXOffsets;

		//Catching Settings
		public float ReceiverSpeed;
		public float ReceiverCatchDistance;
		/// <summary>
		/// ReceiverOffset is the only array among the catching settings. Like the camera arrays
		/// below, it keeps the JSON array's length as is.
		/// </summary>
		public float[] ReceiverOffset;
		public float TacklerDistance;

		public float[] CatchCutsceneCameraOffset;
		public float[] CatchCutsceneCameraLookAtOffset;

		/// <summary>
		/// Each camera array is its own key. Giving CameraOffset without CameraOffsetThrow in the
		/// JSON leaves CameraOffsetThrow null.
		/// </summary>
		public float[] CameraOffset;
		public float[] CameraLookAtOffset;
		public float[] CameraOffsetThrow;
		public float[] CameraLookAtOffsetThrow;
		public float CameraBlendToThrowTime;

		public FootballPassingGameTunables() {
		}

		/// <summary>
		/// The loop acts only on PropertyName tokens. It stops on the first EndObject it reads, or
		/// when Read returns false, and returns whatever was filled by then. It relies on each
		/// helper and on Skip consuming a property's full value, because any leftover EndObject
		/// would end the loop early.
		/// </summary>
		public static FootballPassingGameTunables ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
			FootballPassingGameTunables self = new FootballPassingGameTunables();

			// read the json stream unrtil we don't have anything left or we reach the end of the object.
			while( reader.Read() && reader.TokenType != JsonToken.EndObject ) {
				if( reader.TokenType == JsonToken.PropertyName ) {
					// A switch on a string compares ordinally and case-sensitively, so a key
					// differing only in case falls to the default branch and is skipped.
					switch( reader.Value.ToString() ) {
						case "AttemptTimeOutTime":
							self.AttemptTimeOutTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TimeOutAfterSuccess":
							self.TimeOutAfterSuccess = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TimeToSlowTime":
							self.TimeToSlowTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TimerBounceTime":
							self.TimerBounceTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "RhythmStartPos":
							// The type argument here is int to match the field. Changing the
							// field's type needs this argument changed in step.
							self.RhythmStartPos = JsonDeserializer.DeserializeValue<int>( reader );
							break;

						case "RhythmEndPos":
							self.RhythmEndPos = JsonDeserializer.DeserializeValue<int>( reader );
							break;

						case "RhythmMinGap":
							self.RhythmMinGap = JsonDeserializer.DeserializeValue<int>( reader );
							break;

						case "RhythmMaxGap":
							self.RhythmMaxGap = JsonDeserializer.DeserializeValue<int>( reader );
							break;

						case "RhythmTime":
							self.RhythmTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "InitialFOV":
							self.InitialFOV = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "ThrowFOV":
							self.ThrowFOV = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapMinTimeToTargetOn":
							self.TapMinTimeToTargetOn = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapMaxSlowTime":
							self.TapMaxSlowTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TapTargetTime":
							self.TapTargetTime = JsonDeserializer.DeserializeDictionaryType<Dictionary<TargetTypes, float>, TargetTypes, float>( reader, objectType, existingValue, serializer );
							break;

						case "TargetMomentScale":
							self.TargetMomentScale = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "PassingLaneLowHeight":
							self.PassingLaneLowHeight = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "PassingLaneSpacing":
							self.PassingLaneSpacing = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "XMin":
							self.XMin = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "XMax":
							self.XMax = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "ZMin":
							self.ZMin = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "ZMax":
							self.ZMax = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "PassSpeed":
							self.PassSpeed = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TargetsHeight":
							self.TargetsHeight = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "Distance":
							self.Distance = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "Angle":
							self.Angle = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "LowHeightKick":
							self.LowHeightKick = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "SwipeTimeOutTime":
							self.SwipeTimeOutTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "ThrowAnimateTime":
							self.ThrowAnimateTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TutHoldSwipeTime":
							self.TutHoldSwipeTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TutSwipeTime":
							self.TutSwipeTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "TargetMoveSpeedRanges":
							// The key and value type arguments must match the field's declared
							// dictionary type, because the helper's typed result is assigned
							// straight to the field.
							self.TargetMoveSpeedRanges = JsonDeserializer.DeserializeDictionaryType<Dictionary<TargetTypes, List<float>>, TargetTypes, List<float>>( reader, objectType, existingValue, serializer );
							break;

						case "TargetXOffsets":
							self.TargetXOffsets = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, float>, DifficultyLevel, float>( reader, objectType, existingValue, serializer );
							break;

						case "ReceiverSpeed":
							self.ReceiverSpeed = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "ReceiverCatchDistance":
							self.ReceiverCatchDistance = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "ReceiverOffset":
							// ToArray builds a new array from the helper's result, so
							// ReceiverOffset does not share storage with that list.
							self.ReceiverOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "TacklerDistance":
							self.TacklerDistance = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						case "CameraOffset":
							self.CameraOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CameraLookAtOffset":
							self.CameraLookAtOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CameraOffsetThrow":
							self.CameraOffsetThrow = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CameraLookAtOffsetThrow":
							self.CameraLookAtOffsetThrow = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CatchCutsceneCameraOffset":
							self.CatchCutsceneCameraOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CatchCutsceneCameraLookAtOffset":
							self.CatchCutsceneCameraLookAtOffset = JsonDeserializer.DeserializeList<float>( reader, objectType, existingValue, serializer ).ToArray();
							break;

						case "CameraBlendToThrowTime":
							self.CameraBlendToThrowTime = JsonDeserializer.DeserializeValue<float>( reader );
							break;

						default:
							// Skip on a PropertyName token moves past its whole value, nested
							// containers included. An unknown or misspelled key is therefore
							// dropped without any error.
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
