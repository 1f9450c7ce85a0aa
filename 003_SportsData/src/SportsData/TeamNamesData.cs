/*
 * Wraps a list of team names and serializes it by hand. The attribute makes Json.NET use
 * TeamNamesDataConverter, which forwards to the static ReadJson and WriteJson here. The JSON form
 * is an object with a single TeamNames array; other properties are skipped on read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using dortelor.tech;

namespace SportsData
{
	[JsonConverter( typeof(TeamNamesDataConverter) )]
	public class TeamNamesData
	{
		public List<string>  TeamNames;
		
		public static TeamNamesData ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
		{	
			TeamNamesData data = new TeamNamesData();

			// Entered with the reader on StartObject, where Json.NET leaves it for a converter;
			// properties are read until the first EndObject, and TeamNames stays null if absent.
			while( reader.Read() )
            {
			    if( reader.TokenType == JsonToken.PropertyName )
                {
				    switch( (string)reader.Value )
                    {
						case nameof(TeamNames):
							data.TeamNames = JsonDeserializer.DeserializeList<string>(reader, objectType, existingValue, serializer);
							break;
					    default:
						    reader.Skip();
						    break;
				    }
			    }
			    else if( reader.TokenType == JsonToken.EndObject )
                {
				    break;
			    }
		    }
		    
			return data;
		}

		public static void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
		{
			if(value == null)
			{
				writer.WriteNull();
				return;
			}
			
			var termsOfServiceData = (TeamNamesData)value;
			
			writer.WriteStartObject();
			// A null TeamNames list goes through the serializer and comes out as a JSON null.
			writer.WritePropertyName(nameof(TeamNames)); serializer.Serialize(writer, termsOfServiceData.TeamNames);
			writer.WriteEndObject();
		}
	}
	
	public class TeamNamesDataConverter : JsonConverter
	{
		public override void WriteJson( JsonWriter writer, object value,  JsonSerializer serializer )
		{
			TeamNamesData.WriteJson(writer, value, serializer);
		}

		public override object ReadJson( JsonReader reader, Type objectType,  object existingValue,JsonSerializer serializer )
		{
			// A JSON null yields a null object rather than an empty TeamNamesData.
			if (reader.TokenType == JsonToken.Null)
				return null;
			return TeamNamesData.ReadJson(reader, objectType, existingValue, serializer);
		}

		public override bool CanConvert( Type objectType )
		{
			return typeof(TeamNamesData).IsAssignableFrom(objectType);
		}
	}
}
