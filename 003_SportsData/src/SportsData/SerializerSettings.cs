/*
 * Builds and caches the Json.NET settings used to write and read tuning data. Writer settings add
 * type names only where the actual type differs from the declared one, skip nulls and default
 * values by default, and write enums as names and dates in ISO form. Reader settings add a binder
 * that limits which types a $type name may resolve to, fill defaults for missing members, and
 * absorb enum conversion failures inside generic collections. Each cached instance is created on
 * first access under a shared lock and then given to every caller as the same object, so changing
 * its properties affects all later users.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace SportsData {

    public static class SerializerSettings {

        static JsonSerializerSettings _serializerSettings;
        static JsonSerializerSettings _deserializerSettings;
        static readonly object padlock = new object();

        /// <summary>
        /// Resolves $type names as the default binder does, then rejects any type outside the
        /// allowed set with JsonSerializationException.
        /// </summary>
        internal sealed class TuningTypeBinder : SerializationBinder {

            readonly DefaultSerializationBinder inner = new DefaultSerializationBinder();

            public override Type BindToType( string assemblyName, string typeName ) {
                var type = inner.BindToType( assemblyName, typeName );
                if ( !IsAllowed( type ) ) {
                    throw new JsonSerializationException( String.Format( "Type '{0}' is not permitted in tuning data.", type.FullName ) );
                }
                return type;
            }

            /// <summary>
            /// Allowed types are primitives and string, arrays of allowed types,
            /// System.Collections.Generic generics whose arguments are all allowed, and other types
            /// (or generic definitions) from this assembly. For example, List&lt;int&gt; passes and
            /// List&lt;Uri&gt; fails on its argument; DateTime and decimal are not primitive, so
            /// they fall to the assembly check.
            /// </summary>
            static bool IsAllowed( Type type ) {
                if ( type.IsArray ) {
                    return IsAllowed( type.GetElementType() );
                }
                if ( type.IsPrimitive || type == typeof( string ) ) {
                    return true;
                }
                if ( type.IsGenericType ) {
                    foreach ( var arg in type.GetGenericArguments() ) {
                        if ( !IsAllowed( arg ) ) {
                            return false;
                        }
                    }
                    var definition = type.GetGenericTypeDefinition();
                    if ( definition.Namespace == "System.Collections.Generic" ) {
                        return true;
                    }
                    type = definition;
                }
                return type.Assembly == typeof( SerializerSettings ).Assembly;
            }
        }

        public static JsonSerializerSettings CreateWriterInstance( 
            TypeNameHandling typeNameHandling = TypeNameHandling.Auto,
            FormatterAssemblyStyle typeNameAssemblyFormat = FormatterAssemblyStyle.Full,
            NullValueHandling nullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling defaultValueHandling = DefaultValueHandling.Ignore ) {

            // Returns a new object on every call, so callers may change it without touching the
            // cached WriterSettings.
            var instance = new JsonSerializerSettings {
                TypeNameHandling = typeNameHandling,
                TypeNameAssemblyFormat = typeNameAssemblyFormat,
                NullValueHandling = nullValueHandling,
                DefaultValueHandling = defaultValueHandling
            };

            instance.Converters.Add( new StringEnumConverter() );
            instance.Converters.Add( new IsoDateTimeConverter() );
            
            return instance;
        }

        public static JsonSerializerSettings WriterSettings
        {
            get
            {
                // The unlocked test skips the lock once the settings exist. The locked test stops
                // two threads that both saw null from each building an instance.
                if ( _serializerSettings == null )
                {
                    lock ( padlock )
                    {
                        if ( _serializerSettings == null )
                        {
                            _serializerSettings = CreateWriterInstance();
                        }
                    }
                }

                return _serializerSettings;
            }
        }

        public static JsonSerializerSettings CreateReaderInstance() {

            var instance = new JsonSerializerSettings {
                TypeNameHandling = TypeNameHandling.Auto,
                DefaultValueHandling = DefaultValueHandling.Populate,
                NullValueHandling = NullValueHandling.Ignore,
                Binder = new TuningTypeBinder()
            };

            instance.Converters.Add( new StringEnumConverter() );
            instance.Converters.Add( new IsoDateTimeConverter() );
            instance.Converters.Add( new RewardBundleTypesConverter() );
            instance.Converters.Add( new RewardConverter() );

            // Only failures while filling a generic collection whose first generic argument is an
            // enum are handled; for a dictionary that argument is the key type. Every other error
            // still propagates.
            instance.Error += ( object sender, ErrorEventArgs args ) => {
                var contract = args.CurrentObject == null ? null : ( (JsonSerializer)sender ).ContractResolver.ResolveContract( args.CurrentObject.GetType() );
                if ( contract is JsonArrayContract || contract is JsonDictionaryContract ) {
                    
                    var gnericArgs = contract.UnderlyingType.GetGenericArguments();

                    if ( gnericArgs.Length > 0 && gnericArgs[ 0 ].IsEnum ) {
                        
                        var message = String.Format( "Client out of sync with Tuning.\nWarning: Failed converting string -> enum of type '{0}'.  {1}", gnericArgs[ 0 ].FullName, args.ErrorContext.Error.Message );
                        
                        SportsData.Util.Debug.Log( message );

                        // Debug.Assert only fires in DEBUG builds; in release builds the message
                        // is only logged.
                        Debug.Assert( false, message );
                        

                        // Marking the error handled lets Json.NET drop the offending entry and
                        // continue with the rest of the collection.
                        args.ErrorContext.Handled = true;
                    }
                }
            };

            return instance;
        }

        public static JsonSerializerSettings ReaderSettings
        {
            get
            {
                if ( _deserializerSettings == null )
                {
                    lock ( padlock )
                    {
                        if ( _deserializerSettings == null )
                        {
                            _deserializerSettings = CreateReaderInstance();
                        }
                    }
                }

                return _deserializerSettings;
            }
        }
    }    
}
