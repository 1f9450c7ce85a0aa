/*
 * Two Newtonsoft converters forward reading and writing to static ReadJson and WriteJson methods.
 * One serves the empty tunables wrapper declared with the cup data, and the other serves
 * CupModeTuningData; each is chosen through the JsonConverter attribute on its type.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace SportsData
{
	public class SwrveableCupModeTunablesConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			SwrveableCupModeTunables.WriteJson(writer, value, serializer);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Returning early on a JSON null keeps the type's reader from reading past the null
			// into the enclosing object's tokens.
			if (reader.TokenType == JsonToken.Null)
				return null;
			return SwrveableCupModeTunables.ReadJson(reader, objectType, existingValue, serializer);
		}

		public override bool CanConvert(Type objectType)
		{
			// IsAssignableFrom also accepts subclasses of the wrapper type.
			return typeof(SwrveableCupModeTunables).IsAssignableFrom(objectType);
		}
	}

	public class CupModeTunablesConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			CupModeTuningData.WriteJson(writer, value, serializer);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;
			return CupModeTuningData.ReadJson(reader, objectType, existingValue, serializer);
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(CupModeTuningData).IsAssignableFrom(objectType);
		}
	}
}
