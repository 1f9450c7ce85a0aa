/*
 * Defines a tuning container for nine interactive mini-game sections and how it is converted to
 * and from JSON. SwrveableInteractivityTunables binds the generic SwrveableTunables base to
 * InteractivityTunables, and its converter forwards both directions to static helpers on that
 * base. InteractivityTunables reads an object by walking its tokens and handing each known
 * property to the matching section's static ReadJson. It writes every section back under the same
 * names in a fixed order, so the reader and writer stay symmetric.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using dortelor.tech;

namespace SportsData
{
	[JsonConverter(typeof(SwrveableInteractivityTunableConverter))]
	public class SwrveableInteractivityTunables : SwrveableTunables<SwrveableInteractivityTunables, InteractivityTunables>
	{
	}

	/// <summary>
	/// This Json.NET converter only filters out null input, then forwards to the static reader and
	/// writer on SwrveableTunables.
	/// </summary>
	public class SwrveableInteractivityTunableConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			SwrveableTunables<SwrveableInteractivityTunables, InteractivityTunables>.WriteJson(writer, value, serializer);
		}
		
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// A JSON null yields a null object without calling the base reader.
			if (reader.TokenType == JsonToken.Null)
				return null;
			return SwrveableTunables<SwrveableInteractivityTunables, InteractivityTunables>.ReadJson(reader, objectType, existingValue, serializer);
		}
		
		public override bool CanConvert(Type objectType)
		{
			return typeof(SwrveableInteractivityTunables).IsAssignableFrom(objectType);
		}
	}
	
	[JsonConverter(typeof(InteractivityTunablesConverter))]
	public class InteractivityTunables
	{
		/// <summary>
		/// Every section starts as null and stays null when its property is absent from the JSON
		/// being read.
		/// </summary>
		public FootballGeneralTunables GeneralTuning = null;
		public FootballRunningGameTunables RunningGame = null;
		public FootballPassingGameTunables FootballPassingGame = null;
		public FootballPassReceivingGameTunables FootballPassReceivingGame = null;
		public TacklingGameTunables TacklingGame = null;
		public PassRushGameTunables PassRushGame = null;
		public SingleTacklingGameTunables SingleTacklingGame = null;
		public PassKnockdownGameTunables PassKnockdownGame = null;
		public FieldGoalGameTunables FieldGoalGame = null;
		
		#region InteractivityTunablesConverter
		public static InteractivityTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// A new instance is always built; existingValue is not filled in, only passed through
			// to the section readers.
			InteractivityTunables TYPED_OBJECT = new InteractivityTunables();

			// Reading continues until this object's EndObject; if the input ends first, the partly
			// filled object is returned. Tokens other than property names and EndObject are
			// ignored.
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					// property matching logic
					switch( reader.Value.ToString() )
					{
						// Each section reader gets the reader while it sits on the property name,
						// and the loop relies on it leaving the reader past that property's value,
						// or the value's own tokens would be matched here.
						case "GeneralTuning":
							TYPED_OBJECT.GeneralTuning = FootballGeneralTunables.ReadJson( reader, objectType, existingValue, serializer );
							break;
						case "RunningGame":
							TYPED_OBJECT.RunningGame = FootballRunningGameTunables.ReadJson( reader, objectType, existingValue, serializer );
							break;
						case "FootballPassingGame":
							TYPED_OBJECT.FootballPassingGame = FootballPassingGameTunables.ReadJson( reader, objectType, existingValue, serializer );
							break;
						case "FootballPassReceivingGame":
							TYPED_OBJECT.FootballPassReceivingGame = FootballPassReceivingGameTunables.ReadJson( reader, objectType, existingValue, serializer );
							break;
						case "TacklingGame":
							TYPED_OBJECT.TacklingGame = TacklingGameTunables.ReadJson( reader, objectType, existingValue, serializer );
							break;
						case "PassRushGame":
							TYPED_OBJECT.PassRushGame = PassRushGameTunables.ReadJson( reader, objectType, existingValue, serializer );
							break;
						case "SingleTacklingGame":
							TYPED_OBJECT.SingleTacklingGame = SingleTacklingGameTunables.ReadJson( reader, objectType, existingValue, serializer );
							break;
						case "PassKnockdownGame":
							TYPED_OBJECT.PassKnockdownGame = PassKnockdownGameTunables.ReadJson( reader, objectType, existingValue, serializer );
							break;
						case "FieldGoalGame":
							TYPED_OBJECT.FieldGoalGame = FieldGoalGameTunables.ReadJson( reader, objectType, existingValue, serializer );
							break;
						default:
							// Skip on a property name moves past its whole value, including nested
							// objects or arrays, so unknown keys are dropped without losing sync.
							reader.Skip(); // this is important to keep the estreamcontext current.
							break;
					}
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break; // end of object;
				}
			} // end while

			return TYPED_OBJECT;
		}

		public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// A null instance is written as JSON null rather than as an empty object.
			if (value == null)
			{
				writer.WriteNull();
				return;
			}
			
			InteractivityTunables TYPED_OBJECT = (InteractivityTunables)value;
			
			// StartObject
			writer.WriteStartObject();
	
			// GeneralTuning
			writer.WritePropertyName( "GeneralTuning" );
			// The serializer also writes null sections, so the output always has all nine keys;
			// these names must match the switch cases in ReadJson.
			serializer.Serialize( writer, TYPED_OBJECT.GeneralTuning  );
			
			// RunningGame
			writer.WritePropertyName( "RunningGame" );
			serializer.Serialize( writer, TYPED_OBJECT.RunningGame  );
			
			// FootballPassingGame
			writer.WritePropertyName( "FootballPassingGame" );
			serializer.Serialize( writer, TYPED_OBJECT.FootballPassingGame  );
			
			// FootballPassReceivingGame
			writer.WritePropertyName( "FootballPassReceivingGame" );
			serializer.Serialize( writer, TYPED_OBJECT.FootballPassReceivingGame  );
			
			// TacklingGame
			writer.WritePropertyName( "TacklingGame" );
			serializer.Serialize( writer, TYPED_OBJECT.TacklingGame  );
			
			// PassRushGame
			writer.WritePropertyName( "PassRushGame" );
			serializer.Serialize( writer, TYPED_OBJECT.PassRushGame  );
			
			// SingleTacklingGame
			writer.WritePropertyName( "SingleTacklingGame" );
			serializer.Serialize( writer, TYPED_OBJECT.SingleTacklingGame  );
			
			// PassKnockdownGame
			writer.WritePropertyName( "PassKnockdownGame" );
			serializer.Serialize( writer, TYPED_OBJECT.PassKnockdownGame  );
			
			// FieldGoalGame
			writer.WritePropertyName( "FieldGoalGame" );
			serializer.Serialize( writer, TYPED_OBJECT.FieldGoalGame  );
			
			writer.WriteEndObject();
		}
		#endregion
	}
}
