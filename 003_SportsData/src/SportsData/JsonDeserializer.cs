/*
 * Hand-written Json.NET reading helpers that walk a JsonReader token by token to fill enums,
 * scalars, lists, dictionaries and objects whose members are set through a name-to-delegate map.
 * Each method starts from the reader's current token, advances with Read, and stops on the closing
 * token of its own value. Callers and delegates must therefore leave the reader on the last token
 * they consumed. Enum values and enum dictionary keys are matched by name without regard to case.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData {

    public static class JsonDeserializer {

        /// <summary>
        /// Called with the reader on a member's PropertyName. It should consume that member's
        /// value, or ReadJson's loop reads the value's tokens next, and names inside a nested
        /// object would be dispatched against obj.
        /// </summary>
        public delegate void SetMember<T>( T obj, JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer );
        public delegate System.Object InstantiateMethod( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer );

        public static class Enum<T> {

            /// <summary>
            /// Maps each lowercased name to its value. It is built once per closed type T, because
            /// each Enum&lt;T&gt; has its own static field.
            /// </summary>
            static Dictionary<string, T> insensitiveNames;

            public static T Parse( string value ) {

                if ( insensitiveNames == null ) {
                
                    insensitiveNames = new Dictionary<string, T>();

                    // Pairs names with values by index, so this relies on GetValues and GetNames
                    // listing entries in the same order. Names that differ only in case collapse
                    // to one key, and the later one wins.
                    var values = (T[])System.Enum.GetValues( typeof(T) );
                    var names = System.Enum.GetNames( typeof(T) );

                    for ( int i = 0; i < values.Length; ++i ) {
                        var e = values[ i ];
                        var s = names[ i ].ToLower();
                        insensitiveNames[ s ] = e;
                    }
                }

                T result;
                if ( !insensitiveNames.TryGetValue( value.ToLower(), out result ) ) {

                    throw new ArgumentException( "Value is not one of the named constants defined for the enumeration", value );
                }
                return result;
            }
        }

        public static T DeserializeValue<T>( JsonReader reader ) {

            // Expects the reader on a PropertyName. The single Read moves it onto the value token,
            // which is converted and left current.
            reader.Read();
            return ConvertValue<T>( reader );
        }

        public static T ConvertValue<T>( JsonReader reader ) {

            var type = typeof(T);

            if ( type.IsEnum ) {
                return Enum<T>.Parse( reader.Value.ToString() );
            }

            // Json.NET's text reader yields Int64 for integers and Double for reals, so ChangeType
            // narrows them. An integer outside the range of T throws OverflowException.
            return (T)Convert.ChangeType( reader.Value, type );
        }

        // Deserialize an array
        public static TValue[] DeserializeArray<TValue>( JsonReader reader, JsonSerializer serializer ) {
            
            reader.Read();
            return serializer.Deserialize<TValue[]>( reader );
        }

        // Deserialize a list of something that is IEnumerable
        public static List<TValue> DeserializeList<TValue>( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer, InstantiateMethod im = null ) {

            return DeserializeListType<List<TValue>, TValue>( reader, objectType, existingValue, serializer, im );
        }


        /// <summary>
        /// Accepts the reader either on the list's PropertyName or already on StartArray. inArray
        /// records which, so a null token can be read as either the whole list being null or a null
        /// element.
        /// </summary>
        public static TList DeserializeListType<TList, TValue>( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer, InstantiateMethod im = null ) where TList: IList<TValue>, new() {

            TList list = new TList();
            var valueType = typeof( TValue );
            bool inArray = reader.TokenType == JsonToken.StartArray;

            while( reader.Read() ) {
                
                if ( reader.TokenType == JsonToken.StartArray ) {

                    inArray = true;

                } else if ( reader.TokenType == JsonToken.EndArray ) {

                    break; // end of array of our type

                } else if ( reader.TokenType == JsonToken.Null )  {
                    
                    // A null before any StartArray means the property itself is null, so
                    // default(TList) is returned instead of an empty list.
                    if ( !inArray ) {
                        return default(TList);
                    }

                    // Example: [1, null, 3] read as int gives 1, 0, 3.
                    list.Add( default(TValue) );

                } else {
                    
                    TValue tvalue;

                    // Primitive elements come straight from the current token. Other types are
                    // read by the serializer or im, which leave the reader on the element's last
                    // token, so the next Read reaches the following element.
                    if ( valueType.IsPrimitive ) { // int, uint, float, double
                        
                        tvalue = JsonDeserializer.ConvertValue<TValue>( reader );

                    } else if ( im == null ) {

                        tvalue = serializer.Deserialize<TValue>( reader );

                    } else {
                        
                        tvalue = (TValue)im( reader, objectType, existingValue, serializer );
                    }

                    list.Add( tvalue );
                }
            }

            return list;
        }

        // Deserialize a dictionary
        public static TDict DeserializeDictionaryType<TDict, TKey, TValue>( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer, InstantiateMethod im = null ) where TDict : IDictionary<TKey, TValue>, new() {

            TDict dict = new TDict();
            var valueType = typeof( TValue );
            TKey key;
            TValue value;

            while( reader.Read() ) {
                
                if ( reader.TokenType == JsonToken.PropertyName ) {
                    
                    // Keys are converted from the property name text, e.g. "3" becomes int 3
                    // through ChangeType, and an enum name is matched case-insensitively.
                    key = ConvertValue<TKey>( reader );

                    if ( valueType.IsPrimitive ) { // int, uint, float, double
                        
                        value = DeserializeValue<TValue>( reader );

                    } else {
                        
                        // value
                        reader.Read();

                        if ( im == null ) {
                            
                            value = serializer.Deserialize<TValue>( reader );

                        } else {

                            value = (TValue)im( reader, objectType, existingValue, serializer );
                        }
                    }

                    // The indexer lets a repeated key overwrite the earlier value instead of
                    // throwing.
                    dict[ key ] = value;

                } else if ( reader.TokenType == JsonToken.EndObject ) {

                    break; // end of object of our type

                } else if ( reader.TokenType == JsonToken.Null )  {
                    
                    // This is reached only when a null token stands where the object would start,
                    // meaning the whole dictionary is null.
                    return default(TDict);
                }
            }

            return dict;
        }

        /// <summary>
        /// Always constructs a fresh T and ignores existingValue. Only members whose names are keys
        /// in map are filled, matched with that dictionary's own comparer.
        /// </summary>
        public static T ReadJson<T>( Dictionary<string, SetMember<T>> map, JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) where T:new() 
        {
            T obj = new T();
            SetMember<T> setMember;

            while( reader.Read() ) {
                
                if ( reader.TokenType == JsonToken.PropertyName ) {

                    if ( map.TryGetValue( reader.Value.ToString(), out setMember ) ) {

                        setMember( obj, reader, objectType, existingValue, serializer );

                    } else {

                        // On a PropertyName, Skip also passes over the property's value and its
                        // children, so the loop resumes at the next name.
                        reader.Skip(); // unknown property name
                    }

                } else if ( reader.TokenType == JsonToken.EndObject ) {

                    break;

                }
            }

            return obj;
        }

    }
}
