// Stand-in for the Unity engine: Object, the base of everything the engine owns. A destroyed
// object compares equal to null, as in the engine.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_NextInstanceID;
        // Every object alive, in creation order: what FindObjectOfType searches.
        internal static readonly List<Object> s_Live = new List<Object>();

        private int m_InstanceID;
        private string m_Name = string.Empty;
        internal bool m_Destroyed;
        internal bool m_DontDestroyOnLoad;

        public Object()
        {
            Register();
        }

        internal void Register()
        {
            m_InstanceID = Interlocked.Increment(ref s_NextInstanceID);
            lock (s_Live)
            {
                s_Live.Add(this);
            }
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        public int GetInstanceID() { return m_InstanceID; }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        /// <summary>
        /// Destroys the object at the end of the current frame (or after t seconds of game time). A
        /// GameObject takes its components and children with it.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.ScheduleDestroy(obj, t);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        internal virtual void DestroyNow()
        {
            MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            m_Destroyed = true;
            lock (s_Live)
            {
                s_Live.Remove(this);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null) go = c.gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            else target.m_DontDestroyOnLoad = true;
        }

        // The live objects that match, in creation order (no copy of the whole list: it holds every
        // asset too, and a copy each call grows with it).
        internal static List<Object> LiveWhere(Predicate<Object> match)
        {
            lock (s_Live)
            {
                return s_Live.FindAll(match);
            }
        }

        // Scene objects count only while active; assets (ScriptableObjects, textures...) always.
        private static bool IsFindable(Object o)
        {
            if (o.m_Destroyed) return false;
            GameObject go = o as GameObject;
            if (go != null) return go.activeInHierarchy;
            Component c = o as Component;
            if (c != null) return c.gameObject != null && c.gameObject.activeInHierarchy;
            return true;
        }

        public static Object FindObjectOfType(Type type)
        {
            lock (s_Live)
            {
                return s_Live.Find(o => type.IsInstanceOfType(o) && IsFindable(o));
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return LiveWhere(o => type.IsInstanceOfType(o) && IsFindable(o)).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }
    }
}
