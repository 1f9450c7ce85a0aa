/*
 * Builds an ActionZoneScenario from a JSON object by walking a Newtonsoft token stream: each
 * property name is matched against the two known fields, and its value is read through the
 * JsonDeserializer helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Newtonsoft;
using Newtonsoft.Json;

namespace SportsData
{
	public class ActionZoneScenario
	{
		public List<bool> ActiveZones;
		public int Weight;


		public static ActionZoneScenario ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			ActionZoneScenario data = new ActionZoneScenario();

			while( reader.Read() )
			{
				if (reader.TokenType == JsonToken.PropertyName)
				{
					var value = reader.Value.ToString();

					switch (value)
					{
						case "ActiveZones":
							data.ActiveZones = JsonDeserializer.DeserializeList<bool>(reader, objectType, existingValue, serializer);
							break;
                        case "Weight":
							data.Weight = JsonDeserializer.DeserializeValue<int>( reader );
							break;
						default:
                        {
							// Unknown properties have their whole value skipped, nested containers
							// included, so the next Read lands on the following property.
							reader.Skip();
                            break;
						}
					}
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
