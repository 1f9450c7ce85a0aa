// Stand-in for the Unity engine: Screen. Its size is what the host part set (Host.SetScreenSize).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static float dpi { get { return 96f; } }

        internal static void SetSize(int w, int h) { width = w; height = h; }
    }
}
