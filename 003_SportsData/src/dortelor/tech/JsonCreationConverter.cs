using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace dortelor.tech
{
	/// <summary>
	/// Reads a T whose concrete class depends on the JSON: the object is loaded, Create picks and
	/// makes the instance from it, and the serializer then fills that instance from the same JSON.
	/// Subclasses also supply WriteJson.
	/// </summary>
	public abstract class JsonCreationConverter<T> : JsonConverter
	{
		protected abstract T Create(Type objectType, JObject jObject);

		public override bool CanConvert(Type objectType)
		{
			return typeof(T).IsAssignableFrom(objectType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}

			JObject jObject = JObject.Load(reader);
			T target = Create(objectType, jObject);
			serializer.Populate(jObject.CreateReader(), target);
			return target;
		}
	}
}
