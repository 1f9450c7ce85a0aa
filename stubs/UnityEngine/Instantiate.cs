// Stand-in for the Unity engine: Object.Instantiate, which copies an object tree and the
// serialized fields of its components, pointing references inside the tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        public static Object Instantiate(Object original)
        {
            return CloneObject(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return CloneObject(original, null, false, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return CloneObject(original, parent, true, true, position, rotation);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return CloneObject(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return CloneObject(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

        private static Object CloneObject(Object original, Transform parent, bool worldSpace, bool placed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject sourceGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (sourceGo == null)
            {
                Dictionary<Object, Object> single = new Dictionary<Object, Object>();
                Object copy = CreateInstanceOf(original.GetType());
                single[original] = copy;
                CopySerializedFields(original, copy, single);
                copy.name = original.name + "(Clone)";
                ScriptableObject so = copy as ScriptableObject;
                if (so != null) so.SendCreateMessages();
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(sourceGo, map);
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                Component from = pair.Key as Component;
                if (from != null) CopyComponent(from, (Component)pair.Value, map);
            }
            clone.name = sourceGo.name + "(Clone)";

            Transform t = clone.transform;
            Transform src = sourceGo.transform;
            if (IsNull(parent))
            {
                t.m_LocalPosition = placed ? position : src.position;
                t.m_LocalRotation = placed ? rotation : src.rotation;
            }
            else
            {
                t.AttachTo(parent);
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (worldSpace)
                {
                    t.position = src.position;
                    t.rotation = src.rotation;
                }
            }

            if (clone.activeInHierarchy) Messages.ActivationChanged(clone, true);
            return original is Component ? map[original] : clone;
        }

        // Builds the copy of the tree without sending any message.
        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform.GetType(), false);
            map[source] = copy;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.isStatic = source.isStatic;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                map[c] = copy.AddComponentInternal(c.GetType(), false);
            }
            foreach (Transform child in source.transform.m_Children.ToArray())
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.AttachTo(copy.transform);
            }
            return copy;
        }

        private static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            Transform tf = from as Transform;
            if (tf != null)
            {
                Transform tt = (Transform)to;
                tt.m_LocalPosition = tf.m_LocalPosition;
                tt.m_LocalRotation = tf.m_LocalRotation;
                tt.m_LocalScale = tf.m_LocalScale;
            }
            Behaviour bf = from as Behaviour;
            if (bf != null) ((Behaviour)to).m_Enabled = bf.m_Enabled;
            CopySerializedFields(from, to, map);
        }

        internal static Object CreateInstanceOf(Type type)
        {
            try
            {
                return (Object)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                Object o = (Object)RuntimeHelpers.GetUninitializedObject(type);
                o.Register();
                return o;
            }
        }

        // Fields of the engine's own base classes hold bookkeeping, not serialized data.
        private static bool IsBookkeepingType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject);
        }

        private static void CopySerializedFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && !IsBookkeepingType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerializedField(f)) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
                }
            }
        }

        // The engine's rule: public or [SerializeField] fields of serializable types; the engine's
        // own types keep their data in private fields, which count too.
        private static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            bool engineType = f.DeclaringType.Assembly == typeof(Object).Assembly;
            if (!f.IsPublic && !engineType && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, while Unity's serializer gives a copied null
            // array, list or serializable-class field an empty or new instance.
            if (value == null) return null;
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            // A value type, a user struct included, is returned whole, so any Object reference
            // inside a struct keeps pointing at the original rather than at its copy in the tree,
            // as Unity would remap it.
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || value is string) return value;
            if (depth > 10) return null;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CloneValue(item, map, depth + 1));
                return copy;
            }
            object instance;
            try
            {
                instance = Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                instance = RuntimeHelpers.GetUninitializedObject(t);
            }
            for (Type level = t; level != null && level != typeof(object); level = level.BaseType)
            {
                foreach (FieldInfo f in level.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerializedField(f)) f.SetValue(instance, CloneValue(f.GetValue(value), map, depth + 1));
                }
            }
            return instance;
        }
    }
}
