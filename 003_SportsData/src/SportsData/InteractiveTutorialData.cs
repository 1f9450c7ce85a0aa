/*
 * Defines the per-tutorial settings record, a string-keyed collection of those records, and the
 * Newtonsoft converter that ties the collection to JSON. Every field begins at its _DEFAULT
 * constant. WriteJson emits only the fields that differ from that constant, and ReadJson starts
 * from a fresh default instance, so an omitted key reads back as its default. The converter
 * handles null. Otherwise it hands the whole dictionary to InteractiveTutorials, which delegates
 * each entry's value to the per-record ReadJson and WriteJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SportsData
{
	/// <summary>
	/// One tutorial's behaviour flags and overrides, with hand-written JSON read and write methods
	/// instead of attribute-driven serialization.
	/// </summary>
	public class InteractiveTutorialData 
	{
		/// <summary>
		/// Each _DEFAULT constant plays two roles: the constructor's starting value and the value
		/// WriteJson compares against when deciding to omit a field. Changing one therefore changes
		/// both what gets written and what a missing key reads back as.
		/// </summary>
		private const bool 				TeachSwipe_DEFAULT					= false;
		private const bool				TeachTargetTap_DEFAULT				= false;
		private const bool				TeachTimer_DEFAULT					= false;
		private const bool				PauseForText_DEFAULT				= false;
		private const bool				TeachCurve_DEFAULT					= false;
		private const bool				HitOkToContinue_DEFAULT				= true;
		private const string			NextTutorial_DEFAULT				= "";
		private const bool				DisplayAttemptIndicators_DEFAULT	= false;
		private const bool				TimerDisabled_DEFAULT				= false;
		private const string			DefenderScenario_DEFAULT			= "";
		/// <summary>
		/// These sentinels (Invalid, Count, -1) mark an override as unset. WriteJson writes the
		/// override only when the value differs from its sentinel.
		/// </summary>
		private const BallSpeed 		BallSpeed_DEFAULT					= BallSpeed.Invalid;
		private const DifficultyLevel	TargetDifficultyOverride_DEFAULT	= DifficultyLevel.Count;
		private const ShotDistances		OverrideShotDistance_DEFAULT		= ShotDistances.Invalid;
		private const ShotAngles		OverrideShotAngle_DEFAULT			= ShotAngles.Invalid;
		private const int				OverrideTargetIndex_DEFAULT			= -1;


		// int in savePct (0,100000)
		public const int						OverrideSaveAngle_DEFAULT				= 100000;
		public const DifficultyLevel			OverrideSaveShotDistanceDifficulty_DEFAULT = DifficultyLevel.VERY_EASY;

		// default value for kick distance override
		public const int OverrideKickDistance_DEFAULT	= -1;
		/// <summary>
		/// A kick distance of -1 and a wind of 0 are the values left out of the written JSON.
		/// </summary>
		public const int OverrideKickWind_DEFAULT		=  0;

		/// <summary>
		/// A PauseDistance of -1 and an explanation time of exactly 0.1f are omitted on write and
		/// restored by the constructor on read.
		/// </summary>
		private const float PauseDistance_DEFAULT				= -1;
		private const float TutorialExplanationTime_DEFAULT		= 0.1f;

		// pause dialog text
		private const string PauseText1_DEFAULT					= "";
		private const string PauseText2_DEFAULT					= "";

		// when the target will appear (during match interviews with shot angle)
		private const float TargetAppearTime_DEFAULT			= 0;

		public bool TeachSwipe;						// teach the player a swipe before the tutorial starts
		public bool TeachTimer;						// teach the player to use the timer
		public bool TeachTargetTap;					// teach the player to tap a target to slow it's movement
		public bool PauseForText;					// pause the tutorial and display a text explanation
		public bool TeachCurve;						// teach the player to curve the ball with movement
		public bool HitOkToContinue;				// despite having a shot slow, don't grade the shot
		public string NextTutorial;					// the next tutorial should that be overridden
		public bool DisplayAttemptIndicators;		// displays top circles that shows attempt progress
		public bool TimerDisabled;					// the accuracy timer is disabled
		public string DefenderScenario;				// is a defender present?  none, static, random
		public BallSpeed BallSpeed;					// override the speed
		public DifficultyLevel TargetDifficultyOverride;	// should the player be a specific difficulty
		public ShotDistances OverrideShotDistance;			// Lock in the shot distance
		public ShotAngles OverrideShotAngle;				// Lock in the shot angle
		public int OverrideTargetIndex;						// Lock in the target
		/// <summary>
		/// There is no default for this field, so it stays null unless the JSON supplies a list.
		/// </summary>
		public int[] OverrideSaveHints;						// Override Save Hints
		public int OverrideSaveAngle;						// Override Save angle
		public DifficultyLevel OverrideSaveShotDistanceDifficulty;	// Override Save Shot Distance Difficulty
		public int OverrideKickDistance;					// Override the distance of the kick
		public int OverrideKickWind;						// Override the kick wind magnitude
		public float PauseDistance;							// Once the ball is this far away, pause the game (if the next shot uses this (used for wall jump tutorial))
		public float TutorialExplanationTime;				// How long to pause during the pre kick explanation section
		public string PauseText1;							// text to display in pause
		public string PauseText2;							// more text to display in pause
		public float TargetAppearTime;						// if the shot angle is set, when should the target appear		
		/// <summary>
		/// The constructor does not set this field and neither JSON method touches it, so it is 0
		/// on every freshly read instance.
		/// </summary>
		public float PauseForTextStartTime;					// the time to pause a tutorial and show the text

		/// <summary>
		/// Every field except OverrideSaveHints and PauseForTextStartTime is set to its default
		/// here. ReadJson depends on this so that keys missing from the JSON keep their defaults.
		/// </summary>
		public InteractiveTutorialData()
		{
			TeachSwipe					= TeachSwipe_DEFAULT;
			TeachTimer					= TeachTimer_DEFAULT;
			TeachTargetTap				= TeachTargetTap_DEFAULT;
			PauseForText				= PauseForText_DEFAULT;
			TeachCurve					= TeachCurve_DEFAULT;
			HitOkToContinue				= HitOkToContinue_DEFAULT;
			NextTutorial				= NextTutorial_DEFAULT;
			DisplayAttemptIndicators 	= DisplayAttemptIndicators_DEFAULT;
			TimerDisabled				= TimerDisabled_DEFAULT;
			DefenderScenario			= DefenderScenario_DEFAULT;
			BallSpeed					= BallSpeed_DEFAULT;
			TargetDifficultyOverride	= TargetDifficultyOverride_DEFAULT;
			OverrideShotDistance		= OverrideShotDistance_DEFAULT;
			OverrideShotAngle			= OverrideShotAngle_DEFAULT;
			OverrideTargetIndex			= OverrideTargetIndex_DEFAULT;
			OverrideSaveAngle			= OverrideSaveAngle_DEFAULT ;
			OverrideSaveShotDistanceDifficulty = OverrideSaveShotDistanceDifficulty_DEFAULT;
			OverrideKickDistance		= OverrideKickDistance_DEFAULT;
			OverrideKickWind			= OverrideKickWind_DEFAULT;
			PauseDistance				= PauseDistance_DEFAULT;			
			TutorialExplanationTime		= TutorialExplanationTime_DEFAULT;
			PauseText1					= PauseText1_DEFAULT;
			PauseText2					= PauseText2_DEFAULT;
			TargetAppearTime			= TargetAppearTime_DEFAULT;
		}


		//================================================================================
		// Json Parsing
		//================================================================================
		public static InteractiveTutorialData ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Parsing always fills a new default instance. existingValue is only forwarded to the
			// list reader.
			InteractiveTutorialData data = new InteractiveTutorialData();

			// Reads token by token. Property names choose the field, and the matching
			// JsonDeserializer call reads that property's value.
			while( reader.Read() ) {
				if( reader.TokenType == JsonToken.PropertyName ) {
					// Names must match exactly, including case. A misspelt key falls through to
					// Skip, and the field keeps its default.
					switch( reader.Value.ToString() ) {
					case "TeachSwipe":
						data.TeachSwipe = JsonDeserializer.DeserializeValue<bool>(reader);
						break;

					case "TeachTimer":						
						data.TeachTimer = JsonDeserializer.DeserializeValue<bool>(reader);
						break;

					case "TeachTargetTap":						
						data.TeachTargetTap = JsonDeserializer.DeserializeValue<bool>(reader);
						break;

					case "PauseForText":						
						data.PauseForText = JsonDeserializer.DeserializeValue<bool>(reader);
						break;

					case "TeachCurve":						
						data.TeachCurve = JsonDeserializer.DeserializeValue<bool>(reader);
						break;

					case "HitOkToContinue":
						data.HitOkToContinue = JsonDeserializer.DeserializeValue<bool>(reader);
						break;

					case "NextTutorial":
						data.NextTutorial = JsonDeserializer.DeserializeValue<string>(reader);
						break;

					case "DisplayAttemptIndicators":
						data.DisplayAttemptIndicators = JsonDeserializer.DeserializeValue<bool>(reader);
						break;

					case "TimerDisabled":
						data.TimerDisabled = JsonDeserializer.DeserializeValue<bool>(reader);
						break;

					case "DefenderScenario":
						data.DefenderScenario = JsonDeserializer.DeserializeValue<string>(reader);
						break;

					case "BallSpeed":
						data.BallSpeed = JsonDeserializer.DeserializeValue<BallSpeed>(reader);
						break;

					case "TargetDifficultyOverride":
						data.TargetDifficultyOverride = JsonDeserializer.DeserializeValue<DifficultyLevel>( reader);
						break;

					case "OverrideShotDistance":
						data.OverrideShotDistance = JsonDeserializer.DeserializeValue<ShotDistances>(reader);
						break;

					case "OverrideShotAngle":
						data.OverrideShotAngle = JsonDeserializer.DeserializeValue<ShotAngles>(reader);
						break;

					case "OverrideTargetIndex":						
						data.OverrideTargetIndex = JsonDeserializer.DeserializeValue<int>(reader);
						break;

					case "OverrideSaveHints":
						// The list is converted to an array, so an empty JSON array gives an
						// empty, non-null array.
						data.OverrideSaveHints = JsonDeserializer.DeserializeList<int>(reader, objectType, existingValue, serializer).ToArray();
						break;

					case "OverrideSaveAngle":
						data.OverrideSaveAngle = JsonDeserializer.DeserializeValue<int>(reader);
						break;

					case "OverrideSaveShotDistanceDifficulty":
						data.OverrideSaveShotDistanceDifficulty = JsonDeserializer.DeserializeValue<DifficultyLevel>( reader);
						break;

					case "OverrideKickDistance":
						data.OverrideKickDistance = JsonDeserializer.DeserializeValue<int>(reader);
						break;

					case "OverrideKickWind":
						data.OverrideKickWind = JsonDeserializer.DeserializeValue<int>(reader);
						break;

					case "PauseDistance":
						data.PauseDistance = JsonDeserializer.DeserializeValue<float>(reader);
						break;

					case "TutorialExplanationTime":
						data.TutorialExplanationTime = JsonDeserializer.DeserializeValue<float>(reader);
						break;

					case "PauseText1":
						data.PauseText1 = JsonDeserializer.DeserializeValue<string>(reader);
						break;

					case "PauseText2":
						data.PauseText2 = JsonDeserializer.DeserializeValue<string>(reader);
						break;

					case "TargetAppearTime":
						data.TargetAppearTime = JsonDeserializer.DeserializeValue<float>(reader);
						break;

					default:
						// Skip consumes the whole value of an unknown property, nested objects
						// included, so their closing tokens cannot end the loop early.
						reader.Skip();
						break;
					}
				} else if( reader.TokenType == JsonToken.EndObject ) {
					// The first EndObject the loop sees ends this record, leaving the reader on
					// the token that closes it.
					break;
				}
			}
			
			// If the input runs out before an EndObject, whatever has been read so far is
			// returned.
			return data;
		}


		public static void WriteJson( JsonWriter writer, object value, JsonSerializer serializer)
		{
			// A null record is written as a JSON null rather than an empty object.
			if( value == null ) {
				writer.WriteNull();
				return;
			}
			
			InteractiveTutorialData val = (InteractiveTutorialData)value;
			
			writer.WriteStartObject();					

			// These five flags default to false, so each is written only when true.
			if( val.TeachSwipe ) {
				writer.WritePropertyName("TeachSwipe");
				writer.WriteValue( val.TeachSwipe );
			}
			if( val.TeachTimer ) {
				writer.WritePropertyName("TeachTimer");
				writer.WriteValue( val.TeachTimer );
			}
			if( val.TeachTargetTap ) {
				writer.WritePropertyName("TeachTargetTap");
				writer.WriteValue( val.TeachTargetTap );
			}
			if( val.PauseForText ) {
				writer.WritePropertyName("PauseForText");
				writer.WriteValue( val.PauseForText );
			}

			if( val.TeachCurve ) {
				writer.WritePropertyName("TeachCurve");
				writer.WriteValue( val.TeachCurve );
			}

			// HitOkToContinue defaults to true, so it appears in the output only as false.
			if( val.HitOkToContinue != HitOkToContinue_DEFAULT ) {
				writer.WritePropertyName("HitOkToContinue");
				writer.WriteValue( val.HitOkToContinue );
			}
			// This is string inequality against "", so a null NextTutorial is written out (as
			// null), while an empty one is not.
			if( val.NextTutorial != NextTutorial_DEFAULT ) {
				writer.WritePropertyName("NextTutorial");
				writer.WriteValue( val.NextTutorial );
			}
			if( val.DisplayAttemptIndicators  != DisplayAttemptIndicators_DEFAULT ) {
				writer.WritePropertyName("DisplayAttemptIndicators");
				writer.WriteValue( val.DisplayAttemptIndicators );
			}
			if( val.TimerDisabled != TimerDisabled_DEFAULT ) {
				writer.WritePropertyName("TimerDisabled");
				writer.WriteValue( val.TimerDisabled );
			}
			if( val.DefenderScenario != DefenderScenario_DEFAULT ) {
				writer.WritePropertyName("DefenderScenario");
				writer.WriteValue( val.DefenderScenario );
			}
			// The enum overrides are written as their names through ToString.
			if( val.BallSpeed != BallSpeed_DEFAULT ) {
				writer.WritePropertyName("BallSpeed");
				writer.WriteValue( val.BallSpeed.ToString() );
			}
			if( val.TargetDifficultyOverride != TargetDifficultyOverride_DEFAULT ) {
				writer.WritePropertyName("TargetDifficultyOverride");
				writer.WriteValue( val.TargetDifficultyOverride.ToString() );
			}
			if( val.OverrideShotDistance != OverrideShotDistance_DEFAULT ) {
				writer.WritePropertyName("OverrideShotDistance");
				writer.WriteValue( val.OverrideShotDistance.ToString() );
			}
			if( val.OverrideShotAngle != OverrideShotAngle_DEFAULT ) {
				writer.WritePropertyName("OverrideShotAngle");
				writer.WriteValue( val.OverrideShotAngle.ToString() );
			}
			if( val.OverrideTargetIndex != OverrideTargetIndex_DEFAULT ) {
				writer.WritePropertyName("OverrideTargetIndex");
				writer.WriteValue( val.OverrideTargetIndex );
			}

			// An empty array is still written as []; only null omits the property.
			if( val.OverrideSaveHints != null ) {
				writer.WritePropertyName("OverrideSaveHints");
				writer.WriteStartArray();
				foreach (var hints in val.OverrideSaveHints)
				{
  					writer.WriteValue( hints );
				}
				 writer.WriteEndArray();
			}
			if( val.OverrideSaveAngle != OverrideSaveAngle_DEFAULT ) {
				writer.WritePropertyName("OverrideSaveAngle");
				writer.WriteValue( val.OverrideSaveAngle );
			}
			if( val.OverrideSaveShotDistanceDifficulty != OverrideSaveShotDistanceDifficulty_DEFAULT ) {
				writer.WritePropertyName("OverrideSaveShotDistanceDifficulty");
				writer.WriteValue( val.OverrideSaveShotDistanceDifficulty );
			}

			if( val.OverrideKickDistance != OverrideKickDistance_DEFAULT ) {
				writer.WritePropertyName("OverrideKickDistance");
				writer.WriteValue( val.OverrideKickDistance );
			}
			if( val.OverrideKickWind != OverrideKickWind_DEFAULT ) {
				writer.WritePropertyName("OverrideKickWind");
				writer.WriteValue( val.OverrideKickWind );
			}
			// The write order differs from the read order, which is harmless because ReadJson
			// matches properties by name.
			if( val.TargetAppearTime != TargetAppearTime_DEFAULT ) {
				writer.WritePropertyName("TargetAppearTime");
				writer.WriteValue( val.TargetAppearTime );
			}
			if( val.PauseDistance != PauseDistance_DEFAULT ) {
				writer.WritePropertyName("PauseDistance");
				writer.WriteValue( val.PauseDistance );
			}
			// The float comparison is exact: 0.1f is omitted, while a value such as 0.10001f is
			// written.
			if( val.TutorialExplanationTime != TutorialExplanationTime_DEFAULT ) {
				writer.WritePropertyName("TutorialExplanationTime");
				writer.WriteValue( val.TutorialExplanationTime );
			}
			if( val.PauseText1 != PauseText1_DEFAULT ) {
				writer.WritePropertyName("PauseText1");
				writer.WriteValue( val.PauseText1 );
			}
			if( val.PauseText2 != PauseText2_DEFAULT ) {
				writer.WritePropertyName("PauseText2");
				writer.WriteValue( val.PauseText2 );
			}

			writer.WriteEndObject();
		}


	} 
	/// <summary>
	/// This attribute makes Newtonsoft route every read and write of the collection through the
	/// converter below.
	/// </summary>
	[JsonConverter(typeof(InteractiveTutorialsConverter))]
	public class InteractiveTutorials : Dictionary<string,InteractiveTutorialData>{


		//Public methods
		public InteractiveTutorials() : base() {
			
		}

		//--------------------------------------------------------------------------------
		// JSON Read/Write
		//--------------------------------------------------------------------------------
		public static InteractiveTutorials ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{			
			// The shared dictionary reader supplies each key and calls
			// InteractiveTutorialData.ReadJson to build each value.
			return JsonDeserializer.DeserializeDictionaryType<InteractiveTutorials,string,InteractiveTutorialData>(reader, objectType, existingValue, serializer,InteractiveTutorialData.ReadJson);
		}
		


		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if( value == null ) {
				writer.WriteNull();
				return;
			}
			
			InteractiveTutorials val = (InteractiveTutorials)value;					
			
			writer.WriteStartObject();

			// Each entry becomes a property named by its key, in the dictionary's enumeration
			// order.
			foreach( KeyValuePair<string,InteractiveTutorialData> keyValuePair in val) {			

				writer.WritePropertyName( keyValuePair.Key );
				// A null entry value is written as a JSON null by the per-record writer.
				InteractiveTutorialData.WriteJson( writer, keyValuePair.Value, serializer );				
			
			}
			writer.WriteEndObject();
		}
	}
	
	/// <summary>
	/// Bridges Newtonsoft's converter API to the static ReadJson and WriteJson pair on
	/// InteractiveTutorials.
	/// </summary>
	public class InteractiveTutorialsConverter : JsonConverter {

		public InteractiveTutorialsConverter() : base() {

		}

		//================================================================================
		// JSON: WriteJson()
		//================================================================================
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			InteractiveTutorials.WriteJson( writer, value, serializer );
		}
		
		//================================================================================
		// JSON: ReadJson()
		//================================================================================
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			// A JSON null produces a null collection without calling the dictionary reader.
			if (reader.TokenType == JsonToken.Null)
				return null;
			return InteractiveTutorials.ReadJson( reader, objectType, existingValue, serializer );
		}
		
		//================================================================================
		// JSON: CanConvert()
		//================================================================================
		public override bool CanConvert(Type objectType) {
			// Accepts InteractiveTutorials and any type derived from it.
			return typeof(InteractiveTutorials).IsAssignableFrom (objectType);
		}


	}
} // namespace SportsData
