// Stand-in for the Unity engine: PlayerPrefs, kept in memory for the life of the process (each
// run starts as a fresh install). Host.ClearPlayerPrefs empties them.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_Values)
            {
                object value;
                return s_Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_Values)
            {
                s_Values[key] = value;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static string GetString(string key) { return Get(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (s_Values)
            {
                return s_Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Values)
            {
                s_Values.Remove(key);
            }
        }

        /// <summary>
        /// Internal in this stub, while Unity's DeleteAll is public.
        /// </summary>
        internal static void DeleteAll()
        {
            lock (s_Values)
            {
                s_Values.Clear();
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which writes the stored values to disk.
        /// </summary>
        public static void Save() { }
    }
}
