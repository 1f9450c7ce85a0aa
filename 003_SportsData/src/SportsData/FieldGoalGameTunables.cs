using System;
using Newtonsoft.Json;

namespace SportsData
{
	/// <summary>
	/// Tuning of the field goal mini-game, the "FieldGoalGame" object of the interactivity
	/// tunables. No value of it is read by the rules yet, so the object is read past whole.
	/// </summary>
	public class FieldGoalGameTunables
	{
		/// <summary>
		/// Reads one JSON object from the reader's current position up to its closing brace.
		/// </summary>
		public static FieldGoalGameTunables ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			FieldGoalGameTunables data = new FieldGoalGameTunables();

			while( reader.Read() )
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					reader.Skip();
				}
				else if (reader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}

			return data;
		}
	}
}
