// Stand-in for the Unity engine: Application. Log lines reach the console and the registered
// log callbacks; the data paths point at folders under the temp directory; levels are records.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        PS3 = 9,
        XBOX360 = 10,
        Android = 11,
        LinuxPlayer = 13,
        FlashPlayer = 15,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        MetroPlayerX86 = 18,
        WSAPlayerX86 = 18,
        MetroPlayerX64 = 19,
        WSAPlayerX64 = 19,
        MetroPlayerARM = 20,
        WSAPlayerARM = 20,
        WP8Player = 21,
        BlackBerryPlayer = 22,
        TizenPlayer = 23,
        PSP2 = 24,
        PS4 = 25,
        PSM = 26,
        XboxOne = 27,
        SamsungTVPlayer = 28,
        WiiU = 30,
        tvOS = 31
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static RuntimePlatform s_Platform = DefaultPlatform();
        private static LogCallback s_RegisteredCallback;
        private static LogCallback s_RegisteredThreadedCallback;
        [ThreadStatic] private static bool s_InCallback;
        private static readonly object s_ConsoleLock = new object();

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>Sets the one callback this call manages; null removes it.</summary>
        [Obsolete("Application.RegisterLogCallback is deprecated. Use Application.logMessageReceived instead.")]
        public static void RegisterLogCallback(LogCallback handler) { s_RegisteredCallback = handler; }

        [Obsolete("Application.RegisterLogCallbackThreaded is deprecated. Use Application.logMessageReceivedThreaded instead.")]
        public static void RegisterLogCallbackThreaded(LogCallback handler) { s_RegisteredThreadedCallback = handler; }

        internal static bool HasLogListeners
        {
            get { return s_RegisteredCallback != null || s_RegisteredThreadedCallback != null || logMessageReceived != null || logMessageReceivedThreaded != null; }
        }

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            lock (s_ConsoleLock)
            {
                Console.WriteLine(condition);
            }
            if (s_InCallback) return;
            s_InCallback = true;
            try
            {
                if (s_RegisteredCallback != null) s_RegisteredCallback(condition, stackTrace, type);
                if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
                if (s_RegisteredThreadedCallback != null) s_RegisteredThreadedCallback(condition, stackTrace, type);
                if (logMessageReceivedThreaded != null) logMessageReceivedThreaded(condition, stackTrace, type);
            }
            finally
            {
                s_InCallback = false;
            }
        }

        // ---- platform ----

        private static RuntimePlatform DefaultPlatform()
        {
            if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
            if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
            return RuntimePlatform.LinuxPlayer;
        }

        public static RuntimePlatform platform { get { return s_Platform; } }

        public static bool isEditor
        {
            get { return s_Platform == RuntimePlatform.OSXEditor || s_Platform == RuntimePlatform.WindowsEditor || s_Platform == RuntimePlatform.LinuxEditor; }
        }

        public static bool isMobilePlatform
        {
            get { return s_Platform == RuntimePlatform.Android || s_Platform == RuntimePlatform.IPhonePlayer; }
        }

        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "5.3.4f1"; } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return "DefaultCompany"; } }
        public static string identifier { get { return "com.company.game"; } }
        public static string bundleIdentifier { get { return identifier; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        // ---- paths ----

        private static string Folder(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), "unity-standin", name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string dataPath { get { return Folder("Data"); } }
        public static string streamingAssetsPath { get { return Folder(Path.Combine("Data", "StreamingAssets")); } }

        // ---- lifetime and levels ----

        public static bool isQuitting { get; private set; }

        /// <summary>Sends OnApplicationQuit to the scripts and records the request.</summary>
        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            foreach (MonoBehaviour mb in Messages.s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed) Messages.Call(mb, "OnApplicationQuit");
            }
        }

        public static void OpenURL(string url) { }

        private static string s_LoadedLevelName = string.Empty;
        private static int s_LoadedLevel;

        public static string loadedLevelName { get { return s_LoadedLevelName; } }
        public static int loadedLevel { get { return s_LoadedLevel; } }
        public static bool isLoadingLevel { get { return false; } }

        public static void LoadLevel(string name) { s_LoadedLevelName = name; Time.LevelLoaded(); }
        public static void LoadLevel(int index) { s_LoadedLevel = index; Time.LevelLoaded(); }
        public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(true); }
        public static AsyncOperation LoadLevelAsync(int index) { LoadLevel(index); return new AsyncOperation(true); }
        public static void LoadLevelAdditive(string name) { }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return new AsyncOperation(true); }
    }
}
