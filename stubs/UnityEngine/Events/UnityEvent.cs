// Stand-in for the Unity engine: UnityEvent and UnityAction, events whose listeners are added
// from code and called by Invoke. Persistent listeners (the calls a scene or prefab saves with the
// event: target and method name, with an int argument where set) are serialized, so Instantiate
// carries them to the copy, aimed at the copy's component; run-time listeners are not copied.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal bool m_HasIntArgument;
        [SerializeField] internal int m_IntArgument;

        internal void Invoke()
        {
            if (m_Target == null) return;
            Type[] types = m_HasIntArgument ? new[] { typeof(int) } : Type.EmptyTypes;
            MethodInfo method = m_Target.GetType().GetMethod(m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
            method.Invoke(m_Target, m_HasIntArgument ? new object[] { m_IntArgument } : null);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void RemoveAllListeners() { m_Calls.Clear(); }

        internal void Add(Delegate call) { m_Calls.Add(call); }
        internal void Remove(Delegate call) { m_Calls.Remove(call); }
        internal Delegate[] Calls() { return m_Calls.ToArray(); }

        // What the editor's UnityEventTools.AddPersistentListener saves: call's target must be an
        // engine Object (a component), its method is found by name when the event is invoked.
        internal void AddPersistent(Delegate call, bool hasIntArgument, int argument)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = (Object)call.Target, m_MethodName = call.Method.Name, m_HasIntArgument = hasIntArgument, m_IntArgument = argument });
        }

        internal void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void AddPersistentListener(UnityAction call) { AddPersistent(call, false, 0); }
        public void AddIntPersistentListener(UnityAction<int> call, int argument) { AddPersistent(call, true, argument); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in Calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Calls()) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
