// Stand-in for the Unity engine: Input. It returns what the host part set through Host
// (keys, axes, buttons, mouse, touches); Down/Up are true for the frame in which a state changed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<string> s_Held = new HashSet<string>();
        private static readonly HashSet<string> s_HeldLastFrame = new HashSet<string>();
        private static readonly HashSet<string> s_HeldThisFrame = new HashSet<string>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }

        private static string Key(KeyCode key) { return "key:" + key; }
        private static string Button(string name) { return "button:" + name; }
        private static string Mouse(int button) { return "mouse:" + button; }

        private static bool Held(string id) { return s_HeldThisFrame.Contains(id); }
        private static bool Down(string id) { return s_HeldThisFrame.Contains(id) && !s_HeldLastFrame.Contains(id); }
        private static bool Up(string id) { return !s_HeldThisFrame.Contains(id) && s_HeldLastFrame.Contains(id); }

        public static bool GetKey(KeyCode key) { return Held(Key(key)); }
        public static bool GetKeyDown(KeyCode key) { return Down(Key(key)); }
        public static bool GetButton(string buttonName) { return Held(Button(buttonName)); }
        public static bool GetMouseButton(int button) { return Held(Mouse(button)); }
        public static bool GetMouseButtonDown(int button) { return Down(Mouse(button)); }
        public static bool GetMouseButtonUp(int button) { return Up(Mouse(button)); }

        /// <summary>
        /// An axis the host never set gives 0 here, where Unity throws an ArgumentException for an
        /// axis name not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>
        /// This gives the same value as GetAxis; in Unity, GetAxis is smoothed by the axis settings
        /// while GetAxisRaw is not.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        internal static void SetKey(KeyCode key, bool down) { Set(Key(key), down); }
        internal static void SetButton(string name, bool down) { Set(Button(name), down); }
        internal static void SetMouseButton(int button, bool down) { Set(Mouse(button), down); }
        internal static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
        internal static void SetMousePosition(Vector3 position) { mousePosition = position; }
        internal static void SetTouches(Touch[] touches) { s_Touches = touches ?? new Touch[0]; }

        private static void Set(string id, bool down)
        {
            if (down) s_Held.Add(id);
            else s_Held.Remove(id);
        }

        // The state the host set between frames becomes this frame's state.
        internal static void BeginFrame()
        {
            s_HeldThisFrame.Clear();
            s_HeldThisFrame.UnionWith(s_Held);
        }

        internal static void EndFrame()
        {
            s_HeldLastFrame.Clear();
            s_HeldLastFrame.UnionWith(s_HeldThisFrame);
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Q = 113,
        T = 116,
        Z = 122,
        RightShift = 303,
        LeftShift = 304
    }
}
