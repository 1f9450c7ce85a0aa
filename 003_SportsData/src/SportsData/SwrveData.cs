/*
 * Holds one value per string key and exposes the one under swrveKey, which starts as "_default".
 * The converter writes it as an object with swrveKey and data and reads the same shape back into a
 * new instance.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using dortelor.tech;

namespace SportsData
{
    public class SwrveData<T>
    {   
        public Dictionary<string, T> data;
        public string swrveKey = "_default";
        
        public SwrveData()
        {
            data = new Dictionary<string, T>();
        }

        public T GetData()
        {
            // TryGetValue leaves value at default(T) when the key is missing, so GetData returns
            // null or zero rather than throwing.
            data.TryGetValue(swrveKey, out T value);
            return value;
        }

        /// <summary>
        /// Adds or replaces the entry under the current swrveKey; changing swrveKey later points
        /// GetData at a different entry.
        /// </summary>
        public void SetData(T value)
        {
            data[swrveKey] = value;
        }
    }

    public class SwrveDataConverter<T> : JsonConverter
    {
        public override void WriteJson( JsonWriter writer, object value,  JsonSerializer serializer )
        {
            if(value == null)
            {
                writer.WriteNull();
                return;
            }

            var swrveData = (SwrveData<T>)value;
            
            // Property names come from nameof, so the JSON keys are swrveKey and data, matching
            // the cases in ReadJson.
            writer.WriteStartObject();
            writer.WritePropertyName(nameof(swrveData.swrveKey));
            writer.WriteValue(swrveData.swrveKey);
            writer.WritePropertyName(nameof(swrveData.data));
            serializer.Serialize(writer, swrveData.data);
	        writer.WriteEndObject();
        }

        public override object ReadJson( JsonReader reader, Type objectType,  object existingValue,JsonSerializer serializer )
        {
            if( reader.TokenType == JsonToken.Null )
            {
                return null;
            }

            SwrveData<T> retval = new SwrveData<T>();

		    // Properties missing from the JSON keep the constructor values, an empty data
		    // dictionary and the "_default" key.
		    while( reader.Read() )
            {
			    if( reader.TokenType == JsonToken.PropertyName )
                {
				    switch( (string)reader.Value )
                    {
				        case nameof(retval.swrveKey):
                            retval.swrveKey = JsonDeserializer.DeserializeValue<string>(reader);
						    break;
						case nameof(retval.data):
                            retval.data = JsonDeserializer.DeserializeDictionaryType<Dictionary<string,T>,string,T>(reader, objectType, existingValue, serializer);
						    break;
					}
			    }
			    else if( reader.TokenType == JsonToken.EndObject )
                {
				    break;
			    }
		    }
			
            return retval;
        }

        /// <summary>
        /// Matches SwrveData&lt;T&gt; for this one T and its subclasses, so each T needs its own
        /// converter instance.
        /// </summary>
        public override bool CanConvert( Type objectType )
        {
            return typeof(SwrveData<T>).IsAssignableFrom(objectType);
        }
    }
}
