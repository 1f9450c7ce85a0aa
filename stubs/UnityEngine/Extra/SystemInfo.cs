// Stand-in for the Unity engine: SystemInfo, describing this machine.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>Stable for the process: the machine name with the user name.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return Environment.MachineName + "-" + Environment.UserName; }
        }

        public static string deviceModel { get { return "PC"; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }
}
