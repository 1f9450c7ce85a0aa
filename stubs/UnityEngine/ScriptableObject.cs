// Stand-in for the Unity engine: ScriptableObject, a data asset created with CreateInstance,
// which sends it Awake and OnEnable.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.SendCreateMessages();
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type t in a.GetTypes())
                {
                    if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
                }
            }
            return null;
        }

        internal void SendCreateMessages()
        {
            Call("Awake");
            Call("OnEnable");
        }

        private void Call(string message)
        {
            for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    Messages.Invoke(m, this, null);
                    return;
                }
            }
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            Call("OnDisable");
            Call("OnDestroy");
            MarkDestroyed();
        }
    }
}
