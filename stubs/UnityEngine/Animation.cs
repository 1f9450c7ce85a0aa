// Stand-in for the Unity engine: Animation (legacy clips) and Animator (state machines). Nothing
// moves: a clip or state that is played is over at once. Animation keeps the clip last played and
// a state (speed, time) for every clip named; Animator keeps its parameters, triggers, layer
// weights and the state last played on each layer. Its controller holds the transitions the host
// part added (Host.AddAnimatorTransition): once a frame an enabled animator takes the first one
// whose condition holds, using up its trigger. Animation events belong to the host part too
// (Host.FireAnimationEvent).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();
        [SerializeField] private AnimationClip m_Clip;

        /// <summary>The default clip (set by the scene or prefab builder).</summary>
        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

        // The name of the clip last played (read by the host part through Host.LastPlayedClip).
        internal string m_LastPlayed;

        /// <summary>The state of a clip by name (made on first use).</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = m_States.Find(s => s.name == name);
                if (state == null)
                {
                    state = new AnimationState(name);
                    m_States.Add(state);
                }
                return state;
            }
        }

        public bool Play(string animation)
        {
            this[animation].normalizedTime = 1f;
            m_LastPlayed = animation;
            return true;
        }

        public bool isPlaying { get { return false; } }
        public bool IsPlaying(string name) { return false; }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
    }

    public sealed class AnimationState
    {
        internal AnimationState(string name) { this.name = name; }

        public string name { get; private set; }
        public float speed { get; set; } = 1f;
        public float normalizedTime { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public int nameHash { get { return Animator.StringToHash(m_Name); } }
        public float length { get { return 0f; } }
        public float normalizedTime { get { return m_Name == null ? 0f : 1f; } }
        public bool IsName(string name) { return m_Name == name; }
    }

    /// <summary>
    /// An animator's controller: the transitions the host part added. Animators copied by
    /// Instantiate share it, as they share the engine's controller asset.
    /// </summary>
    public sealed class RuntimeAnimatorController : Object
    {
        internal sealed class Transition
        {
            public string from;
            public string condition;
            public string to;
            public int layer;
        }

        internal readonly List<Transition> m_Transitions = new List<Transition>();
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();
        private readonly Dictionary<int, string> m_States = new Dictionary<int, string>();
        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        public float speed { get; set; } = 1f;

        /// <summary>A number for a state or parameter name (FNV-1a of its characters).</summary>
        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            lock (s_Names)
            {
                s_Names[(int)h] = name;
            }
            return (int)h;
        }

        public void Play(string stateName) { Play(stateName, 0); }
        public void Play(string stateName, int layer) { m_States[layer < 0 ? 0 : layer] = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName, layer); }

        public void Play(int stateNameHash)
        {
            string name;
            lock (s_Names)
            {
                s_Names.TryGetValue(stateNameHash, out name);
            }
            if (name != null) Play(name, 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string name;
            m_States.TryGetValue(layerIndex, out name);
            return new AnimatorStateInfo { m_Name = name };
        }

        public bool IsInTransition(int layerIndex) { return false; }

        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }

        private T Get<T>(string name)
        {
            object value;
            return m_Parameters.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }

        /// <summary>A trigger is a bool parameter that stays set until reset or used by a transition.</summary>
        public void SetTrigger(string name)
        {
            m_Parameters[name] = true;
            m_Triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            m_Parameters[name] = false;
            m_Triggers.Remove(name);
        }

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }

        /// <summary>The head's look-at target and weight (0 none, 1 full) the IK pass was given.</summary>
        internal Vector3 m_LookAtPosition;
        internal float m_LookAtWeight;

        public void SetLookAtPosition(Vector3 lookAtPosition) { m_LookAtPosition = lookAtPosition; }
        public void SetLookAtWeight(float weight) { m_LookAtWeight = weight; }

        internal void AddTransition(string fromState, string condition, string toState, int layer)
        {
            if (m_Controller == null) m_Controller = new RuntimeAnimatorController();
            m_Controller.m_Transitions.Add(new RuntimeAnimatorController.Transition { from = fromState, condition = condition, to = toState, layer = layer });
        }

        // One step of the controller: on each layer, the first transition from the current state
        // (or from any state) whose parameter is set, or that has none (the state is over). One
        // from any state without a parameter is the entry: taken while the layer has no state.
        private void UpdateTransitions()
        {
            HashSet<int> moved = new HashSet<int>();
            foreach (RuntimeAnimatorController.Transition t in m_Controller.m_Transitions)
            {
                if (moved.Contains(t.layer)) continue;
                string current;
                m_States.TryGetValue(t.layer, out current);
                if (t.from != null && t.from != current) continue;
                if (t.from == null && t.condition == null && current != null) continue;
                if (t.condition != null && !GetBool(t.condition)) continue;
                if (t.condition != null && m_Triggers.Remove(t.condition)) m_Parameters[t.condition] = false;
                m_States[t.layer] = t.to;
                moved.Add(t.layer);
            }
        }

        /// <summary>
        /// Runs the controllers of the enabled animators on active objects, then their IK pass:
        /// OnAnimatorIK(layer 0) to the scripts on the animator's object (Host.Step).
        /// </summary>
        internal static void UpdateAll()
        {
            foreach (Object o in FindObjectsOfType(typeof(Animator)))
            {
                Animator a = (Animator)o;
                if (a.enabled && a.m_Controller != null) a.UpdateTransitions();
                if (a.enabled) Messages.Send(a.gameObject, "OnAnimatorIK", 0);
            }
        }
    }
}
