// Stand-in for the Unity engine: Resources and TextAsset. Load returns what the host part
// registered (Host.RegisterResource: prefabs and other assets), else an asset read from the
// Resources/ folder beside the program: a Texture2D from an image file, else a text asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbImageSharp;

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
            string file = FindFile(path);
            if (file == null) return null;
            bool image = Array.IndexOf(s_ImageExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
            if (!systemTypeInstance.IsAssignableFrom(image ? typeof(Texture2D) : typeof(TextAsset))) return null;
            Object loaded = image ? ReadTexture(File.ReadAllBytes(file)) : new TextAsset(File.ReadAllBytes(file));
            loaded.name = Path.GetFileNameWithoutExtension(file);
            // An image is loaded once: later loads of the path give the same texture, as in the engine.
            if (image) s_Registered[path] = loaded;
            return loaded;
        }

        private static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".bmp", ".psd" };

        private static Texture2D ReadTexture(byte[] bytes)
        {
            ImageResult image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
            Texture2D texture = new Texture2D(image.Width, image.Height, TextureFormat.RGBA32, false);
            Color32[] pixels = new Color32[image.Width * image.Height];
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    // The file holds the top row first; a texture's row 0 is the bottom one.
                    int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                    pixels[y * image.Width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            texture.SetPixels32(pixels);
            return texture;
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
            return Object.LiveWhere(o => type.IsInstanceOfType(o)).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }
    }
}
