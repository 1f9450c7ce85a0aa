// Stand-in for the Unity engine: PlayerPrefs, kept in memory for the life of the process.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        private static readonly object s_Lock = new object();

        public static void SetString(string key, string value) { lock (s_Lock) s_Values[key] = value; }
        public static void SetInt(string key, int value) { lock (s_Lock) s_Values[key] = value; }
        public static void SetFloat(string key, float value) { lock (s_Lock) s_Values[key] = value; }

        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key) { lock (s_Lock) return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) s_Values.Remove(key); }
        public static void DeleteAll() { lock (s_Lock) s_Values.Clear(); }

        /// <summary>Values are only in memory, so there is nothing to write.</summary>
        public static void Save() { }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock)
            {
                object value;
                return s_Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
            }
        }
    }
}
