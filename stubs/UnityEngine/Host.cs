// Stand-in for the Unity engine: the host's part. The engine's player loop becomes one call,
// Host.Step, which the example and the tests call to advance a frame; the other members set what
// the engine would read from the device (keys, axes, mouse, touches, IMGUI presses, screen
// size, platform), register the assets Resources.Load returns and the scenes levels are built
// from, and play the animation system's part. Game code never calls Host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        private sealed class PendingDestroy
        {
            public Object target;
            public float time;
        }

        private static readonly List<PendingDestroy> s_PendingDestroy = new List<PendingDestroy>();

        /// <summary>
        /// Advances one frame: game time moves by deltaTime (scaled by Time.timeScale), levels asked
        /// for with LoadLevel*Async are built, then Start (before a script's first Update), Update,
        /// due Invoke calls, coroutines, animator transitions and IK, LateUpdate, pending Destroy calls,
        /// the cameras' OnPreRender/OnPostRender, OnGUI and WaitForEndOfFrame coroutines run, in
        /// the engine's order.
        /// </summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            FlushDestroys();
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            Application.RunPendingLoads();

            RunStarts();
            foreach (MonoBehaviour mb in Messages.s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.isActiveAndEnabled) Messages.Call(mb, "Update");
            }
            Scheduler.RunInvokes();
            Scheduler.RunCoroutines();
            Animator.UpdateAll();
            foreach (MonoBehaviour mb in Messages.s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.isActiveAndEnabled) Messages.Call(mb, "LateUpdate");
            }
            FlushDestroys();
            Camera.RenderAll();

            GUI.BeginFrame();
            foreach (MonoBehaviour mb in Messages.s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.isActiveAndEnabled && Messages.FindMessage(mb.GetType(), "OnGUI") != null)
                {
                    GUI.changed = false;
                    Messages.Call(mb, "OnGUI");
                }
            }
            GUI.EndFrame();

            Scheduler.RunEndOfFrame();
            FlushDestroys();
            Input.EndFrame();
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in Messages.s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_Awakened || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    any = true;
                    IEnumerator routine = Messages.Call(mb, "Start") as IEnumerator;
                    if (routine != null && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            s_PendingDestroy.Add(new PendingDestroy { target = target, time = Time.time + delay });
        }

        private static void FlushDestroys()
        {
            foreach (PendingDestroy p in s_PendingDestroy.ToArray())
            {
                if (Time.time < p.time) continue;
                s_PendingDestroy.Remove(p);
                if (!Object.IsNull(p.target)) p.target.DestroyNow();
            }
        }

        // ---- input the engine would read from the device ----

        /// <summary>Holds a key down (true) or releases it (false) from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }

        /// <summary>Sets the value Input.GetAxis/GetAxisRaw return for an axis name.</summary>
        public static void SetAxis(string axisName, float value) { Input.SetAxis(axisName, value); }

        /// <summary>Holds a named virtual button (Input.GetButton) down or releases it.</summary>
        public static void SetButton(string buttonName, bool down) { Input.SetButton(buttonName, down); }

        /// <summary>Holds a mouse button (0 left, 1 right, 2 middle) down or releases it.</summary>
        public static void SetMouseButton(int button, bool down) { Input.SetMouseButton(button, down); }

        public static void SetMousePosition(Vector3 position) { Input.SetMousePosition(position); }

        /// <summary>The touches Input.touches/GetTouch report until changed; none clears them.</summary>
        public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }

        /// <summary>
        /// Presses the IMGUI control with this text during the next frame's OnGUI: GUI.Button
        /// returns true, GUI.Toggle flips, GUI.Toolbar returns that entry's index.
        /// </summary>
        public static void PressGUIButton(string text) { GUI.Press(text); }

        /// <summary>Text that the next GUI.TextField drawn during OnGUI returns.</summary>
        public static void TypeGUIText(string text) { GUI.Type(text); }

        /// <summary>The value (within its range) that the next GUI.HorizontalSlider drawn during OnGUI returns.</summary>
        public static void DragGUISlider(float value) { GUI.Drag(value); }

        public static void SetScreenSize(int width, int height) { Screen.SetSize(width, height); }

        public static void SetPlatform(RuntimePlatform platform) { Application.s_Platform = platform; }

        /// <summary>
        /// Makes Resources.Load(path) return the asset. A GameObject becomes a prefab: it and
        /// everything attached to it stay inactive and get no messages; Instantiate makes live
        /// copies. Register a prefab's root before adding its scripts and children, so that they
        /// never run as scene objects.
        /// </summary>
        public static void RegisterResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                bool wasActive = go.activeInHierarchy;
                go.m_IsAsset = true;
                if (wasActive) Messages.ActivationChanged(go, false);
            }
            Resources.s_Registered[path] = asset;
        }

        // ---- scenes ----

        private static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();

        /// <summary>
        /// Registers a scene's builder: Application.LoadLevel*(name) calls it to make the scene's
        /// objects. A scene's build index is its place in the order of registration.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            int index = SceneIndex(name);
            if (index >= 0) s_Scenes[index] = new KeyValuePair<string, Action>(name, build);
            else s_Scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static int SceneIndex(string name) { return s_Scenes.FindIndex(p => p.Key == name); }
        internal static void BuildScene(int index)
        {
            s_Scenes[index].Value();
            // The prefabs a scene holds are assets: their scripts get no messages, so the frame
            // loop lets go of them.
            Messages.s_Behaviours.RemoveAll(mb => mb.gameObject.IsAssetPart());
        }

        // ---- animation: what the engine's animation system would do ----

        /// <summary>
        /// Fires an animation event of a clip playing on the object: the function is called on
        /// every script of that object that has it (with the parameter, if it takes one).
        /// </summary>
        public static void FireAnimationEvent(Component animated, string functionName, object parameter = null)
        {
            if (!Messages.Send(animated.gameObject, functionName, parameter))
            {
                Debug.LogError("'" + animated.name + "' AnimationEvent '" + functionName + "' has no receiver! Are you missing a component?");
            }
        }

        /// <summary>
        /// Adds a transition to the animator's controller: from a state (null: any state) to
        /// another, when the bool or trigger parameter is set (null: as soon as the state is over,
        /// the next frame). From any state without a parameter gives the entry state, taken while
        /// the layer has none. Transitions are tried in the order added, one step a frame; copies
        /// made by Instantiate share the controller.
        /// </summary>
        public static void AddAnimatorTransition(Animator animator, string fromState, string condition, string toState, int layer = 0)
        {
            animator.AddTransition(fromState, condition, toState, layer);
        }

        /// <summary>The last line Debug.DrawLine drew, as the editor's scene view would show it.</summary>
        public static Color LastDebugLine(out Vector3 start, out Vector3 end)
        {
            start = Debug.s_LineStart;
            end = Debug.s_LineEnd;
            return Debug.s_LineColor;
        }

        /// <summary>The weight and position of the head's look-at an animator's IK pass last set.</summary>
        public static float LookAt(Animator animator, out Vector3 position)
        {
            position = animator.m_LookAtPosition;
            return animator.m_LookAtWeight;
        }

        /// <summary>The clip an Animation last played, or null.</summary>
        public static string LastPlayedClip(Animation animation) { return animation.m_LastPlayed; }

        // ---- stored data ----

        /// <summary>Forgets every PlayerPrefs value (a fresh install).</summary>
        public static void ClearPlayerPrefs() { PlayerPrefs.DeleteAll(); }
    }
}
