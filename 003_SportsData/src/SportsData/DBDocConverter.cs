using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SportsData
{
    // document for the first server request.
    public class Empty { }

    public class DBDocHeader : DBDoc<Empty> { public DBDocHeader() : base() { } }

    // converter class--used to know how to wrap up and unwrap plain data into DBDocs
    // for use in server requests / responses.
    // 
    // This class serializes DBDoc<T> as follows:
    //     {
    //         "_id": <_id>,
    //         "Type": <Type>,
    //         "_rev": <_rev>,
    //         "Data": <Data>
    //     }
    // where <_id>, <Type>, <_rev> and <Data.Type> are a strings and [Data] is an instance of T.
    public class DBDocConverter<T> : JsonConverter
    {
        /// <summary>
        /// Type is written as the stored string and Data through the serializer, so T's own
        /// converters still apply.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value != null) {
                var doc = (DBDoc<T>)value;

                writer.WriteStartObject();
                writer.WritePropertyName("_id");
                writer.WriteValue(doc._id);
                writer.WritePropertyName("Type");
                writer.WriteValue(doc.Type.ToString());
                writer.WritePropertyName("_rev");
                writer.WriteValue(doc._rev);
                writer.WritePropertyName("Data");
                serializer.Serialize(writer, doc.Data);
                writer.WriteEndObject();
            } else {
                writer.WriteNull();
            }
        }
            
        /// <summary>
        /// Reads up to the EndObject of this document; unknown properties are skipped whole, so
        /// nested values cannot end the loop early.
        /// </summary>
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) {
                return null;
            }
            var doc = (DBDoc<T>)System.Activator.CreateInstance(objectType);
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName) {
                    switch ((string)reader.Value) {
                        case "_id":
                            doc._id = JsonDeserializer.DeserializeValue<string>(reader);
                            break;
                        case "Type":
                            doc.Type = JsonDeserializer.DeserializeValue<string>(reader);
                            break;
                        case "_rev":
                            doc._rev = JsonDeserializer.DeserializeValue<string>(reader);
                            break;
                        case "Data":
                            // Steps from the property name onto the value's first token, which
                            // serializer.Deserialize expects.
                            reader.Read(); // move into object
                            doc.Data = serializer.Deserialize<T>(reader);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                } else if (reader.TokenType == JsonToken.EndObject) {
                    break;
                } 
            }
            return doc;
        }

        /// <summary>
        /// Also accepts subclasses such as DBDocHeader.
        /// </summary>
        public override bool CanConvert(System.Type objectType)
        {
            return typeof(DBDoc<T>).IsAssignableFrom(objectType);
        }
    }
}
