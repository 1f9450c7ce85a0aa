// Stand-in for the Unity engine: Resources and TextAsset. Load returns what the host part
// registered (Host.RegisterResource: prefabs and other assets), else a text asset read from the
// Resources/ folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] m_Bytes = new byte[0];

        public TextAsset() { }

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (s_Registered.TryGetValue(path, out asset) && !Object.IsNull(asset))
            {
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
                GameObject go = asset as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
                return null;
            }
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string file = FindFile(path);
            if (file == null) return null;
            TextAsset text = new TextAsset(File.ReadAllBytes(file));
            text.name = Path.GetFileNameWithoutExtension(file);
            return text;
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == name) return file;
            }
            return null;
        }

        /// <summary>Every live object of the type, active or not, assets included.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Array.FindAll(Object.LiveSnapshot(), o => type.IsInstanceOfType(o));
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }
    }
}
