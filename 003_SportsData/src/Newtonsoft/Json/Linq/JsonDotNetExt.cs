using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Newtonsoft.Json.Linq
{
    public static class JObjectExt
    {
        public static bool ContainsKey(this JObject d, string k)
        {
            return ((IDictionary<string, JToken>)d).ContainsKey(k);
        }
    }
    public static class JTokenExt
    {
        /// <summary>
        /// Gets a JToken by key.
        /// 
        /// Returns null if the key is not found.
        /// </summary>
        public static JToken get(this JToken d, string k)
        {
            try
            {
                // Only the library's key error is caught; other lookup failures still propagate.
                return d[k];
            }
            catch (KeyNotFoundException)
			{
				return null;
            }
        }

        /// <summary>
        /// Used to get a value from a JToken. After get, Value will automatically cast to target type T
        /// 
        /// Returns defaultValue if the key is not found (a missing key reads as null).
        /// </summary>
        public static T get<T>(this JToken d, string k, T defaultValue)
        {
            try
            {
                // The value must be a JValue holding exactly T; other tokens or types throw rather
                // than return the default.
                return (T)((JValue)d[k]).Value;
            }
            catch (System.NullReferenceException)
            {
                return defaultValue;
            }
        }
    }
}
