// Stand-in for the Unity engine: how the engine finds and calls a script's messages by name
// (private or public), and the order of Awake/OnEnable/OnDisable when objects activate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        // Every MonoBehaviour attached to a GameObject, in the order they were added.
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly Dictionary<string, MethodInfo> s_Cache = new Dictionary<string, MethodInfo>();

        internal static void Register(MonoBehaviour mb) { s_Behaviours.Add(mb); }
        internal static void Unregister(MonoBehaviour mb) { s_Behaviours.Remove(mb); }

        /// <summary>A parameterless instance method of that name, on the type or a base type.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo found;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out found)) return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            lock (s_Cache)
            {
                s_Cache[key] = found;
            }
            return found;
        }

        /// <summary>A method of that name taking no argument or one argument that fits value.</summary>
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            MethodInfo noArgs = null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value)) return m;
                    if (ps.Length == 1 && value == null && !ps[0].ParameterType.IsValueType) return m;
                    if (ps.Length == 0 && noArgs == null) noArgs = m;
                }
            }
            return noArgs;
        }

        /// <summary>Calls a message if the script has it; an exception is logged, as the engine does.</summary>
        internal static object Call(MonoBehaviour target, string name)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return null;
            return Invoke(m, target, null);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, value);
                if (m == null) continue;
                received = true;
                Invoke(m, mb, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return received;
        }

        /// <summary>Awake (once) then OnEnable (when enabled) for a component that has become live.</summary>
        internal static void Activate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed) return;
            if (!mb.m_Awakened)
            {
                mb.m_Awakened = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        /// <summary>
        /// The object's activeInHierarchy changed: every object below it whose state changed with it
        /// gets Awake/OnEnable, or OnDisable (and its coroutines stopped).
        /// </summary>
        internal static void ActivationChanged(GameObject root, bool active)
        {
            List<GameObject> affected = new List<GameObject>();
            Collect(root, affected);
            foreach (GameObject go in affected)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    if (active)
                    {
                        if (go.activeInHierarchy) Activate(mb);
                    }
                    else
                    {
                        if (mb.m_Awakened && mb.m_Enabled && !go.activeInHierarchy) Call(mb, "OnDisable");
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (child.m_GameObject.m_ActiveSelf) Collect(child.m_GameObject, into);
            }
        }
    }
}
