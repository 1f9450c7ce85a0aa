// Stand-in for the Unity engine: Application. Log lines reach the console and the registered
// log callbacks; the data paths point at folders under the temp directory; levels are built by
// the scene builders the host part registered (Host.RegisterScene).
using System;
using System.Collections.Generic;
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

        /// <summary>
        /// The platform follows the host OS as a player and is never an editor unless s_Platform is
        /// changed. So isEditor stays false, while Unity's editor reports an editor platform.
        /// </summary>
        internal static RuntimePlatform s_Platform = DefaultPlatform();
        private static LogCallback s_RegisteredCallback;
        [ThreadStatic] private static bool s_InCallback;
        private static readonly object s_ConsoleLock = new object();

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>Sets the one callback this call manages; null removes it.</summary>
        [Obsolete("Application.RegisterLogCallback is deprecated. Use Application.logMessageReceived instead.")]
        public static void RegisterLogCallback(LogCallback handler) { s_RegisteredCallback = handler; }

        internal static bool HasLogListeners
        {
            get { return s_RegisteredCallback != null || logMessageReceived != null || logMessageReceivedThreaded != null; }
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

        /// <summary>
        /// These are fixed values. Unity reads version, identifier and systemLanguage from player
        /// settings and the device, and isPlaying is false there in edit mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.company.game"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        /// <summary>
        /// The value is only stored and paces no frames, unlike Unity.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        // ---- paths ----

        private static string Folder(string name)
        {
            // One folder a process, so that runs side by side keep apart (PlayerPrefs live in memory too).
            string path = Path.Combine(Path.GetTempPath(), "unity-standin", Environment.ProcessId.ToString(), name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Unlike Unity's per-product folders, which persist between runs, these are created on
        /// every read and differ from one run to the next.
        /// </summary>
        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }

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

        /// <summary>
        /// The body is empty: Unity opens the URL in the system's browser, but here nothing
        /// happens.
        /// </summary>
        public static void OpenURL(string url) { }

        // ---- levels: their objects are made by the builders the host part registered ----

        private sealed class PendingLoad
        {
            public int index;
            public bool additive;
            public AsyncOperation operation;
        }

        private static readonly List<PendingLoad> s_PendingLoads = new List<PendingLoad>();

        /// <summary>Destroys the scene's objects (all but DontDestroyOnLoad ones) and builds the level.</summary>
        public static void LoadLevel(string name) { Load(SceneIndex(name), false); }

        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Queue(SceneIndex(name), true); }

        private static int SceneIndex(string name)
        {
            int index = Host.SceneIndex(name);
            if (index < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            return index;
        }

        private static AsyncOperation Queue(int index, bool additive)
        {
            if (index < 0) return null;
            AsyncOperation op = new AsyncOperation();
            s_PendingLoads.Add(new PendingLoad { index = index, additive = additive, operation = op });
            return op;
        }

        private static void Load(int index, bool additive)
        {
            if (index < 0) return;
            if (!additive)
            {
                foreach (GameObject go in GameObject.AllGameObjects())
                {
                    if (ReferenceEquals(go.transform.parent, null) && !go.m_DontDestroyOnLoad && !go.m_IsAsset && !go.m_Destroyed) go.DestroyNow();
                }
            }
            Host.BuildScene(index);
        }

        /// <summary>Runs the loads asked for since the last frame (called by Host.Step).</summary>
        internal static void RunPendingLoads()
        {
            foreach (PendingLoad p in s_PendingLoads.ToArray())
            {
                s_PendingLoads.Remove(p);
                Load(p.index, p.additive);
                p.operation.SetDone(true);
            }
        }
    }
}
