// Stand-in for the Unity engine: what the engine reports about the device and the settings it
// keeps (SystemInfo, QualitySettings, RenderSettings, Profiler, Resolution, SystemLanguage).
// Memory figures come from the .NET runtime; the device is a plain desktop one.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>A stable id for this machine (hex of a hash of its name).</summary>
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }

        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }

        /// <summary>No surface is ever made, so every format will do.</summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class Profiler
    {
        public static uint GetMonoHeapSize() { return (uint)Math.Min(uint.MaxValue, Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false))); }
        public static uint GetMonoUsedSize() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
        public static uint usedHeapSize { get { return GetMonoUsedSize(); } }

        /// <summary>Textures count their pixels; other objects are not measured.</summary>
        public static int GetRuntimeMemorySize(Object o)
        {
            Texture t = o as Texture;
            return t == null ? 0 : t.width * t.height * 4;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Unknown = 42
    }
}
