using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SportsData.Util;

namespace SportsData
{
    /// <summary>
    /// Provides functionality for versioning tuning with swrve
    /// </summary>
    public class SwrveableTunables<TWrapper, TTunable> 
        where TWrapper : SwrveableTunables<TWrapper, TTunable>, new()
    {
        protected const string BaseTuningKey = "DefaultTunables";
        protected const string OverrideKey = "OverrideVersion";
		protected const string OverridesKey = "OverrideVersions";

        public TTunable Tunables;

        public static TWrapper ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            TWrapper wrapper = new TWrapper();

            JObject parent = JObject.Load( reader );
			JToken defaultToken = parent [BaseTuningKey];
			JToken overrideKeyToken = parent [OverrideKey];

			// only attempt an override at *this* level if we have an override key available
            if (overrideKeyToken != null && !String.IsNullOrEmpty(overrideKeyToken.Value<string>()))
            {
				// Local tuning or otherwise
                JToken overridesSet = parent [OverridesKey];

                // localized string key for the current override
                string overrideKey = overrideKeyToken.Value<string>();

                JToken currentOverrides = overridesSet [overrideKey];

                List<KeyValuePair<JToken, JProperty>> pathsToReplacedTokens = new List<KeyValuePair<JToken, JProperty>>();
                List<JProperty> propertiesToAdd = new List<JProperty>();

				// at this time, we ONLY support overrides that contain every single object, nested or otherwise, that are present in the default tuning set
                ReplaceBaseValue( defaultToken as JObject, currentOverrides, pathsToReplacedTokens, propertiesToAdd );
            }

            wrapper.Tunables = defaultToken.ToObject<TTunable>();
            return wrapper;
        }

        public static void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
            }
            else
            {
                // write back the object as the base tuning, we could be a wrapper at any level of the tuning and we need to not include wrappers in debug serialization because of their special serialization handling code
                TWrapper wrapper = (TWrapper)value;
                writer.WriteStartObject();
                writer.WritePropertyName(BaseTuningKey);
                serializer.Serialize(writer, wrapper.Tunables);
                writer.WriteEndObject();
            }
        }

		public static void ReplaceBaseValue( JObject baseParent, JToken overrideTokens, List<KeyValuePair<JToken, JProperty>> listOfReplacements, List<JProperty> listOfAdditions)
		{
			if (baseParent == null || overrideTokens == null)
			{
				return;
			}

			var overrideObject = overrideTokens as JObject;
			var iterableList = overrideObject.Properties();
			foreach( var currentToken in iterableList )
			{
				string currentName = currentToken.Name;
				if( baseParent.ContainsKey(currentName))
				{
					JToken baseToken = baseParent[currentName];
					JToken overrideToken = currentToken.Value;

					var baseObj = baseToken as JObject;
					var overrideObj = overrideToken as JObject;
				
					if (baseObj != null)
					{
						Debug.Assert( overrideObj != null, "Json mismatch of default and override tuning structures, default is a JObject ('" + baseToken.ToString() + "') but the override is not ('"+ overrideToken.ToString() +"')"); 
						
						ReplaceBaseValue(baseObj, overrideToken, listOfReplacements, listOfAdditions);
					}
					else
					{
						Debug.Assert( overrideObj == null, "Json mismatch of default and override tuning structures, default is a value ('" + baseToken.ToString() + "') but the override is a full JObject ('"+ overrideToken.ToString() +"')"); 
	
						baseToken.Replace( overrideToken ); // replace the entire object dude
					}
				}
				else
				{
					Debug.Log("Property not found in base json, Adding property: " + currentName + ", base json: " + baseParent.ToString() );
					baseParent.Add (currentToken);
				}
			}
		}

        public static implicit operator TTunable(SwrveableTunables<TWrapper, TTunable> tunables)
        {
            return tunables.Tunables;
        }
    }
}
