// Stand-in for the Unity engine: the immediate-mode GUI (IMGUI). It draws nothing; controls
// return what the host part pressed, typed or dragged for the frame (Host.PressGUIButton/TypeGUIText/
// DragGUISlider), and otherwise the value they were given.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly List<string> s_Pressed = new List<string>();
        private static readonly List<string> s_Pending = new List<string>();
        private static string s_Typed;
        private static string s_PendingTyped;
        private static float? s_Dragged;
        private static float? s_PendingDragged;

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool changed { get; set; }
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }

        internal static void Press(string text) { s_Pending.Add(text); }
        internal static void Type(string text) { s_PendingTyped = text; }
        internal static void Drag(float value) { s_PendingDragged = value; }

        internal static void BeginFrame()
        {
            s_Pressed.Clear();
            s_Pressed.AddRange(s_Pending);
            s_Pending.Clear();
            s_Typed = s_PendingTyped;
            s_PendingTyped = null;
            s_Dragged = s_PendingDragged;
            s_PendingDragged = null;
        }

        internal static void EndFrame()
        {
            s_Pressed.Clear();
            s_Typed = null;
            s_Dragged = null;
        }

        internal static bool TakePress(string text)
        {
            // A press is removed by the first control whose text matches, so when two controls
            // share a label in one frame only the first reports it; Unity tells such controls
            // apart by their rect and the mouse position.
            if (text == null || !s_Pressed.Remove(text)) return false;
            changed = true;
            return true;
        }

        public static GUISkin skin { get; set; } = new GUISkin();

        public static bool Button(Rect position, string text) { return TakePress(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return TakePress(text); }
        /// <summary>
        /// A texture button is matched by the texture's name here, and an unnamed or null image
        /// never fires; Unity reacts to a click inside the rect.
        /// </summary>
        public static bool Button(Rect position, Texture image) { return image != null && TakePress(image.name); }
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }

        public static string TextField(Rect position, string text) { return TakeTyped(text); }

        internal static string TakeTyped(string text)
        {
            if (s_Typed == null) return text;
            string typed = s_Typed;
            s_Typed = null;
            changed = true;
            return typed;
        }

        public static bool Toggle(Rect position, bool value, string text) { return TakePress(text) ? !value : value; }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            if (s_Dragged == null) return value;
            float dragged = Mathf.Clamp(s_Dragged.Value, leftValue, rightValue);
            s_Dragged = null;
            changed = true;
            return dragged;
        }

        public static int Toolbar(Rect position, int selected, string[] texts)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                if (TakePress(texts[i])) return i;
            }
            return selected;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
