// Stand-in for the Unity engine: Screen. Its size is what the host part set (Host.SetScreenSize),
// until the game sets a resolution.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;

        /// <summary>The display's own mode: the size the host part set.</summary>
        public static Resolution currentResolution { get; private set; } = new Resolution { width = 1024, height = 768 };

        /// <summary>Renders at that size from now on (the display mode stays).</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void SetSize(int w, int h)
        {
            width = w;
            height = h;
            currentResolution = new Resolution { width = w, height = h };
        }
    }
}
