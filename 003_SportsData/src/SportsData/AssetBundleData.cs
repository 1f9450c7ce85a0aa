/*
 * Reads and writes asset-bundle metadata grouped by Platform, where each platform holds a list of
 * bundle checksum entries paired with client version criteria. Reading is driven by hand. Each
 * static ReadJson advances the reader token by token, dispatches on the property name, skips
 * properties it does not know, and stops at the EndObject that closes its object. Nested values go
 * to the child type's ReadJson or to JsonDeserializer helpers, which receive a callback that
 * builds each element. The converter named in the attribute routes Newtonsoft's calls into these
 * static methods. Writing emits only the AssetBundles property.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace SportsData
{
    /// <summary>
    /// Newtonsoft uses AssetBundleDataConverter for this type, so serializing and deserializing it
    /// always go through the static ReadJson and WriteJson below.
    /// </summary>
    [JsonConverter( typeof( AssetBundleDataConverter ) )]
    public class AssetBundleData
    {
        /// <summary>
        /// Stays null when the JSON has no AssetBundles property, because the constructor does not
        /// create it and only the matching case assigns it.
        /// </summary>
        public Dictionary<Platform, List<VersionedAssetBundleInfo>> AssetBundles;

        /// <summary>
        /// Starts with the reader on the object's StartObject. The first Read moves to the first
        /// property name, or to EndObject for {}. If the stream ends before an EndObject, the loop
        /// exits and the partly filled object is returned.
        /// </summary>
        public static AssetBundleData ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer )
        {
            AssetBundleData assetBundleData = new AssetBundleData();
            while ( reader.Read() )
            {
                // if we're reading a property
                if ( reader.TokenType == JsonToken.PropertyName )
                {
                    string propertyName = reader.Value.ToString();
                    switch ( propertyName )
                    {
                        case "AssetBundles":
                            // The callback builds each dictionary value as a list whose elements
                            // are parsed one by one by VersionedAssetBundleInfo.ReadJson.
                            JsonDeserializer.InstantiateMethod instMethod = ( r, o, e, s ) => JsonDeserializer.DeserializeList<VersionedAssetBundleInfo>( r, o, e, s, VersionedAssetBundleInfo.ReadJson );
                            // Keys are read as Platform and values through instMethod, so the
                            // result has the exact nested generic type declared on the field.
                            assetBundleData.AssetBundles = JsonDeserializer.DeserializeDictionaryType<Dictionary<Platform, List<VersionedAssetBundleInfo>>, Platform, List<VersionedAssetBundleInfo>>( reader, objectType, existingValue, serializer, instMethod );
                            break;
                        default:
                            // On a property name, Skip consumes that property's whole value,
                            // including nested objects or arrays, so the next Read lands on the
                            // following property.
                            reader.Skip();
                            break;
                    }
                }
                else if ( reader.TokenType == JsonToken.EndObject )
                {
                    // Nested values are consumed by the cases above or by Skip, so the EndObject
                    // seen here is the one that closes this object.
                    break;
                }
            }

            return assetBundleData;
        }

        public static void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
        {
            // A null instance becomes a JSON null, which the converter's ReadJson turns back into
            // null.
            if ( value == null )
            {
                writer.WriteNull();
                return;
            }
            AssetBundleData htpr = (AssetBundleData)value;

            writer.WriteStartObject();
            writer.WritePropertyName( "AssetBundles" );
            // The dictionary is passed to the serializer, so the format of its keys and elements
            // follows the serializer's settings and any converters registered for those types.
            serializer.Serialize( writer, htpr.AssetBundles );
            writer.WriteEndObject();
        }
    }

    public class AssetBundleDataConverter : JsonConverter
    {
        public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
        {
            AssetBundleData.WriteJson( writer, value, serializer );
        }

        public override object ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer )
        {
            // Returns null without entering AssetBundleData.ReadJson, which expects to walk an
            // object's properties.
            if (reader.TokenType == JsonToken.Null)
                return null;
            return AssetBundleData.ReadJson( reader, objectType, existingValue, serializer );
        }

        public override bool CanConvert( System.Type objectType )
        {
            // Uses IsAssignableFrom, so subclasses of AssetBundleData are claimed by this
            // converter too.
            return typeof( AssetBundleData ).IsAssignableFrom( objectType );
        }
    }

    public class AssetBundleInfo
    {
        public uint CRC;
        public string MD5;
        public AssetBundleInfo() { }
        public AssetBundleInfo( uint CRC, string MD5 )
        {
            this.CRC = CRC;
            this.MD5 = MD5;
        }

        /// <summary>
        /// Same loop as AssetBundleData.ReadJson. A missing CRC stays 0 and a missing MD5 stays
        /// null. The extra parameters are accepted only to match the shape of the other readers.
        /// </summary>
        public static AssetBundleInfo ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer )
        {
            AssetBundleInfo assetBundle = new AssetBundleInfo();
            while ( reader.Read() )
            {
                // if we're reading a property
                if ( reader.TokenType == JsonToken.PropertyName )
                {
                    string propertyName = reader.Value.ToString();
                    switch ( propertyName )
                    {
                        case "CRC":
                            assetBundle.CRC = JsonDeserializer.DeserializeValue<uint>( reader );
                            break;
                        case "MD5":
                            assetBundle.MD5 = JsonDeserializer.DeserializeValue<string>( reader );
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if ( reader.TokenType == JsonToken.EndObject )
                {
                    break;
                }
            }
            return assetBundle;
        }
    }

    public class AssetBundleInfoPlatformDict : dortelor.tech.hhDictionary<Platform, AssetBundleInfo> { }

    /// <summary>
    /// Pairs a bundle's checksum data with the ClientVersionCriteria it is listed under. Either
    /// field stays null when absent from the JSON.
    /// </summary>
    public class VersionedAssetBundleInfo
    {
        public AssetBundleInfo AssetBundleInfo;
        public ClientVersionCriteria ClientVersionCriteria;

        public static VersionedAssetBundleInfo ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer )
        {
            VersionedAssetBundleInfo vAssetBundle = new VersionedAssetBundleInfo();
            while ( reader.Read() )
            {
                // if we're reading a property
                if ( reader.TokenType == JsonToken.PropertyName )
                {
                    string propertyName = reader.Value.ToString();
                    switch ( propertyName )
                    {
                        case "AssetBundleInfo":
                            // The child reader consumes the whole nested object through its
                            // closing EndObject, so this loop continues at the next property.
                            vAssetBundle.AssetBundleInfo = SportsData.AssetBundleInfo.ReadJson( reader, objectType, existingValue, serializer );
                            break;
                        case "ClientVersionCriteria":
                            vAssetBundle.ClientVersionCriteria = SportsData.ClientVersionCriteria.ReadJson( reader, objectType, existingValue, serializer );
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if ( reader.TokenType == JsonToken.EndObject )
                {
                    break;
                }
            }

            return vAssetBundle;
        }
    }
}
