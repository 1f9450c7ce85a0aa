/*
 * Reads the running-game tuning section from JSON into two plain data classes.
 * FootballRunningGameTunables.ReadJson walks the property names of its object, stores each
 * recognised value in the field of the same name, skips unknown properties and stops at the
 * object's EndObject. RunningGameConfiguration.ReadJson follows the same pattern for a small
 * object holding two float arrays. Configurations maps RunningConfigurations values to
 * RunningGameConfiguration objects through JsonDeserializer.DeserializeDictionaryType. Nothing is
 * validated or derived: ranges, array lengths and min/max ordering come straight from the data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData
{
	/// <summary>
	/// Holds two float arrays per running configuration, whose lengths are taken as-is from the
	/// JSON lists.
	/// </summary>
	public class RunningGameConfiguration
	{
		public float[] TargetLanePositions;
		public float[] TacklerPositions;

		/// <summary>
		/// Uses the same loop shape as the outer reader, so it works whether the reader starts on
		/// the StartObject or on the property name just before it. It returns with the reader on
		/// this object's EndObject.
		/// </summary>
		public static RunningGameConfiguration ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var retValue = new RunningGameConfiguration();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					// Property names are compared case-sensitively, and a repeated name overwrites
					// the earlier array.
					switch(reader.Value.ToString())
					{
						case "TargetLanePositions":
							retValue.TargetLanePositions = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						case "TacklerPositions":
							retValue.TacklerPositions = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						default:
							// Skip passes over the entire value of an unknown property, so a
							// nested object there cannot end this loop early.
							reader.Skip();
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// Reaching this break means the configuration object is complete. Fields whose
					// names never appeared remain null.
					break;
				}
			}
			return retValue;
		}
	}

	/// <summary>
	/// Each public field here has a case with the identical JSON name in ReadJson. A new field
	/// needs a matching case, or it will stay at its default.
	/// </summary>
	public class FootballRunningGameTunables
	{
		/// <summary>
		/// XMin, XMax, ZMin and ZMax are four independent floats, and nothing checks that each
		/// minimum is below its maximum.
		/// </summary>
		public float XMin;
		public float XMax;
		public float ZMin;
		public float ZMax;

		public float MinHotSpotGrowSpeed;
		public float MaxHotSpotGrowSpeed;
		public float MinSpotSize;
		public float MaxSpotSize;
		public float MinEndSpotSize;
		public float MaxEndSpotSize;
		public float MinSpotSpeed;
		public float MaxSpotSpeed;
		/// <summary>
		/// These four spot bounds are ints, read with DeserializeValue&lt;int&gt;, while the
		/// neighbouring spot sizes and speeds are floats.
		/// </summary>
		public int MinSpotY;
		public int MaxSpotY;
		public int MinSpotX;
		public int MaxSpotX;
		public float RunnerStruggleThreshold;
		public float RunnerStruggleTime;
		public float RunnerStruggleTimeTap;
		public float TacklerApproachDist;
		public float TackleWalkSpeed;
		public float MinRunnerToTacklerDistance;
		public float MaxRunnerToTacklerDistance;
		public float PlayerTacklerBuffer;
		public float RunnerRunSpeed;
		public float RunnerAvoidSpeed;
		public float RunnerAvoidTime;
		public float PostAvoidTime;
		public float TackleDistance;
		public float TackleTime;
		public float TackleInitialSpeed;

		/// <summary>
		/// Camera offsets such as this one are stored as float arrays whose length follows the JSON
		/// list. A three-element list gives three values, and a shorter list is not padded.
		/// </summary>
		public float[] IntroCameraOffset;
		public float IntroCameraBlendTime;
		public float IntroExtraDistance;

		public float[] CameraOffset;
		public float[] CameraLookAtOffset;

		/// <summary>
		/// The hint and move time bounds are separate floats with no ordering check between minimum
		/// and maximum.
		/// </summary>
		public float MinHintTime;
		public float MaxHintTime;
		public float MinMoveTime;
		public float MaxMoveTime;

		public float TapTimeToSlowTime;
		public float TapTargetZOffset;
		public float TapTargetXVariance;
		public float TapTargetMinHeight;
		public float TapTargetMaxHeight;
		public float TapTwoTargetOffset;
		public float TapTwoTacklerOffset;
		public float TapThreeTargetOffset;
		public float TapThreeTacklerOffset;

		public int ProbTargetLanesPerSide;
		public float ProbTargetLaneSpacing;
		public float TargetMomentScale;

		public float TapMinTimeToTargetOn;
		public float TapRunnerDistance;
		/// <summary>
		/// TapMinNumTargets and TapMaxNumTargets are parallel int arrays. Nothing ties their
		/// lengths together or requires each minimum to be at most the matching maximum.
		/// </summary>
		public int[] TapMinNumTargets;
		public int[] TapMaxNumTargets;
		/// <summary>
		/// Keyed by the DifficultyLevel enum; difficulty levels not named in the JSON simply have
		/// no entry in this dictionary.
		/// </summary>
		public Dictionary<DifficultyLevel, float> TapTargetScaleVsMovePercent;
		public float[] TapTargetMinScale;
		public float[] TapTargetMaxScaleSpeed;
		/// <summary>
		/// Each TargetTypes key maps to a list of floats rather than a single value, so one target
		/// type can carry several speeds.
		/// </summary>
		public Dictionary<TargetTypes, List<float>> TapTargetSpeeds;
		public Dictionary<TargetTypes, float> TimeTargetOn;
		public float TapMaxSlowTime;
		public float TapFeedbackTime;
		public float[] TapCameraOffset;
		public float[] TapCameraLookAtOffset;

		/// <summary>
		/// Stays null if the JSON has no Configurations property.
		/// </summary>
		public Dictionary<RunningConfigurations, RunningGameConfiguration> Configurations;

		/// <summary>
		/// Returns a new instance on each call and does not build on existingValue. It passes
		/// objectType, existingValue and serializer on to the list and dictionary helpers
		/// unchanged.
		/// </summary>
		public static FootballRunningGameTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var retValue = new FootballRunningGameTunables();
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					// Switch order does not matter, because JSON properties can arrive in any
					// order and each case reads only its own value. Matching is case-sensitive.
					switch (reader.Value.ToString())
					{
						case "Configurations":
							retValue.Configurations = JsonDeserializer.DeserializeDictionaryType<Dictionary<RunningConfigurations, RunningGameConfiguration>, RunningConfigurations, RunningGameConfiguration>(
								reader, objectType, existingValue, serializer);
							break;
						case "XMin":
							// Scalar fields are read with DeserializeValue, which is given only
							// the reader; its type argument is the result type stored in the
							// field.
							retValue.XMin = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "XMax":
							retValue.XMax = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "ZMin":
							retValue.ZMin = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "ZMax":
							retValue.ZMax = JsonDeserializer.DeserializeValue<float>(reader);
							break;

						case "MinHotSpotGrowSpeed":
							retValue.MinHotSpotGrowSpeed = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MaxHotSpotGrowSpeed":
							retValue.MaxHotSpotGrowSpeed = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MinSpotSize":
							retValue.MinSpotSize = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MaxSpotSize":
							retValue.MaxSpotSize = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MinEndSpotSize":
							retValue.MinEndSpotSize = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MaxEndSpotSize":
							retValue.MaxEndSpotSize = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MinSpotSpeed":
							retValue.MinSpotSpeed = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MaxSpotSpeed":
							retValue.MaxSpotSpeed = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MinSpotY":
							retValue.MinSpotY = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "MaxSpotY":
							retValue.MaxSpotY = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "MinSpotX":
							retValue.MinSpotX = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "MaxSpotX":
							retValue.MaxSpotX = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "RunnerStruggleThreshold":
							retValue.RunnerStruggleThreshold = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "RunnerStruggleTime":
							retValue.RunnerStruggleTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "RunnerStruggleTimeTap":
							retValue.RunnerStruggleTimeTap = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TacklerApproachDist":
							retValue.TacklerApproachDist = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TackleWalkSpeed":
							retValue.TackleWalkSpeed = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MinRunnerToTacklerDistance":
							retValue.MinRunnerToTacklerDistance = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MaxRunnerToTacklerDistance":
							retValue.MaxRunnerToTacklerDistance = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "PlayerTacklerBuffer":
							retValue.PlayerTacklerBuffer = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "RunnerRunSpeed":
							retValue.RunnerRunSpeed = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "RunnerAvoidSpeed":
							retValue.RunnerAvoidSpeed = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "RunnerAvoidTime":
							retValue.RunnerAvoidTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "PostAvoidTime":
							retValue.PostAvoidTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TackleDistance":
							retValue.TackleDistance = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TackleTime":
							retValue.TackleTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TackleInitialSpeed":
							retValue.TackleInitialSpeed = JsonDeserializer.DeserializeValue<float>(reader);
							break;

						case "IntroCameraOffset":
							retValue.IntroCameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						case "IntroCameraBlendTime":
							retValue.IntroCameraBlendTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "IntroExtraDistance":
							retValue.IntroExtraDistance = JsonDeserializer.DeserializeValue<float>(reader);
							break;

						case "CameraOffset":
							retValue.CameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						case "CameraLookAtOffset":
							retValue.CameraLookAtOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;

						case "MinHintTime":
							retValue.MinHintTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MaxHintTime":
							retValue.MaxHintTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MinMoveTime":
							retValue.MinMoveTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "MaxMoveTime":
							retValue.MaxMoveTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapTimeToSlowTime":
							retValue.TapTimeToSlowTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapTargetZOffset":
							retValue.TapTargetZOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapTargetXVariance":
							retValue.TapTargetXVariance = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapTargetMinHeight":
							retValue.TapTargetMinHeight = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapTargetMaxHeight":
							retValue.TapTargetMaxHeight = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapTwoTargetOffset":
							retValue.TapTwoTargetOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapTwoTacklerOffset":
							retValue.TapTwoTacklerOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapThreeTargetOffset":
							retValue.TapThreeTargetOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapThreeTacklerOffset":
							retValue.TapThreeTacklerOffset = JsonDeserializer.DeserializeValue<float>(reader);
							break;

						case "ProbTargetLanesPerSide":
							retValue.ProbTargetLanesPerSide = JsonDeserializer.DeserializeValue<int>(reader);
							break;
						case "ProbTargetLaneSpacing":
							retValue.ProbTargetLaneSpacing = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TargetMomentScale":
							retValue.TargetMomentScale = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapMinNumTargets":
							// List results are turned into arrays with ToArray, so each field
							// holds its own array sized to the JSON list.
							retValue.TapMinNumTargets = JsonDeserializer.DeserializeList<int>(reader, objectType, existingValue, serializer).ToArray();
							break;
						case "TapMaxNumTargets":
							retValue.TapMaxNumTargets = JsonDeserializer.DeserializeList<int>(reader, objectType, existingValue, serializer).ToArray();
							break;
						case "TapTargetScaleVsMovePercent":
							retValue.TapTargetScaleVsMovePercent = JsonDeserializer.DeserializeDictionaryType<Dictionary<DifficultyLevel, float>, DifficultyLevel, float>(
								reader, objectType, existingValue, serializer);
							break;
						case "TapTargetMinScale":
							retValue.TapTargetMinScale = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						case "TapTargetMaxScaleSpeed":
							retValue.TapTargetMaxScaleSpeed = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						case "TapTargetSpeeds":
							// The nested type arguments describe a dictionary of float lists and
							// must match the field's Dictionary<TargetTypes, List<float>> type
							// exactly, or the assignment would not compile.
							retValue.TapTargetSpeeds = JsonDeserializer.DeserializeDictionaryType<
								Dictionary<TargetTypes, List<float>>, TargetTypes, List<float>>(
								reader, objectType, existingValue, serializer);
							break;
						case "TimeTargetOn":
							retValue.TimeTargetOn = JsonDeserializer.DeserializeDictionaryType<Dictionary<TargetTypes, float>, TargetTypes, float>(
								reader, objectType, existingValue, serializer);
							break;
						case "TapMinTimeToTargetOn":
							retValue.TapMinTimeToTargetOn = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapMaxSlowTime":
							retValue.TapMaxSlowTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapFeedbackTime":
							retValue.TapFeedbackTime = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapRunnerDistance":
							retValue.TapRunnerDistance = JsonDeserializer.DeserializeValue<float>(reader);
							break;
						case "TapCameraOffset":
							retValue.TapCameraOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						case "TapCameraLookAtOffset":
							retValue.TapCameraLookAtOffset = JsonDeserializer.DeserializeList<float>(reader, objectType, existingValue, serializer).ToArray();
							break;
						default:
							// Unknown properties are skipped whole, including a misspelt or
							// differently cased field name. The field they were meant for then
							// keeps its default of zero or null.
							reader.Skip();
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					// Each handled value is consumed by its own branch, so the first EndObject
					// seen here closes this object. The method returns with the reader on that
					// token.
					break;
				}
			}
			// If the reader runs out of tokens before an EndObject, the loop ends and the partly
			// filled object is still returned.
			return retValue;
		}
	}
}
