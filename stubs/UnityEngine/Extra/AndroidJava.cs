// Stand-in for the Unity engine: the Android Java bridge (AndroidJavaObject, AndroidJavaClass,
// AndroidJNI). There is no Java VM: a Java object keeps the fields set on it and gives them back;
// a call or a field never set answers a fresh object when an object is asked for, else the type's
// default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }

        public T Get<T>(string fieldName) { return Read<T>(fieldName); }
        public void Set<T>(string fieldName, T value) { m_Fields[fieldName] = value; }
        public T GetStatic<T>(string fieldName) { return Read<T>(fieldName); }
        public void SetStatic<T>(string fieldName, T value) { m_Fields[fieldName] = value; }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
        public void Call(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }
        public void CallStatic(string methodName, params object[] args) { }

        public void Dispose() { }

        private T Read<T>(string fieldName)
        {
            object value;
            return m_Fields.TryGetValue(fieldName, out value) ? (T)value : Answer<T>();
        }

        private static T Answer<T>()
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }
}
