/*
 * Pairs a version string with a ComparisonTypes value and reads both from a JSON object by name,
 * skipping any other property.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace SportsData{
	public class ClientVersionCriteria
	{
		public string VersionNumber;
		public ComparisonTypes ComparisonType;

		/// <summary>
		/// Stops at this object's EndObject. Absent properties leave VersionNumber null and
		/// ComparisonType at its default enum value of zero.
		/// </summary>
		public static ClientVersionCriteria ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var version = new ClientVersionCriteria();
			
			while (reader.Read())
			{
				switch (reader.TokenType)
				{
					case JsonToken.PropertyName:
						string propertyName = reader.Value.ToString();

						switch (propertyName)
						{
							case "VersionNumber":
								version.VersionNumber = JsonDeserializer.DeserializeValue<string>(reader);
								break;
							case "ComparisonType":
								version.ComparisonType = JsonDeserializer.DeserializeValue<ComparisonTypes>(reader);
								break;
							default:
								reader.Skip();
								break;
						}
						break;

					case JsonToken.EndObject:
						return version;
				}
			}
			return version;
		}
	}
}
