// Stand-in for the Unity engine: Material and Shader. A material keeps the properties set on it
// and gives them back; HasProperty is true for a property the material holds. Shader keeps the
// global values and keywords set on it. Nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        private Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        private Material() { }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
            name = source.name;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        /// <summary>
        /// Only names set on this material count here; in Unity this asks the shader, so a property
        /// the shader declares is true even if never set, and one set but not declared is false.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_Properties.ContainsKey(propertyName); }

        private T Get<T>(string propertyName)
        {
            object value;
            return m_Properties.TryGetValue(propertyName, out value) && value is T ? (T)value : default(T);
        }

        public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get<float>(propertyName); }
        public void SetColor(string propertyName, Color color) { m_Properties[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get<Color>(propertyName); }
        public void SetVector(string propertyName, Vector4 vector) { m_Properties[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { return Get<Vector4>(propertyName); }
        public void SetMatrix(string propertyName, Matrix4x4 matrix) { m_Properties[propertyName] = matrix; }
        public Matrix4x4 GetMatrix(string propertyName) { return Get<Matrix4x4>(propertyName); }
        public void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName); }

        /// <summary>Would make this material's pass current for GL drawing: nothing to do.</summary>
        public bool SetPass(int pass) { return true; }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();
        private static readonly HashSet<string> s_Keywords = new HashSet<string>();

        private Shader() { }

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        /// <summary>The shader of that name (one object a name).</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            // Any name gives a shader here, made on first request; Unity's Shader.Find returns
            // null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(string propertyName, float value) { s_Globals[propertyName] = value; }
        public static void SetGlobalColor(string propertyName, Color color) { s_Globals[propertyName] = color; }
        public static void SetGlobalVector(string propertyName, Vector4 vec) { s_Globals[propertyName] = vec; }
        public static void SetGlobalTexture(string propertyName, Texture tex) { s_Globals[propertyName] = tex; }
        public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return s_Keywords.Contains(keyword); }

        private static T GetGlobal<T>(string propertyName)
        {
            object value;
            return s_Globals.TryGetValue(propertyName, out value) && value is T ? (T)value : default(T);
        }

        public static float GetGlobalFloat(string propertyName) { return GetGlobal<float>(propertyName); }
        public static Color GetGlobalColor(string propertyName) { return GetGlobal<Color>(propertyName); }
        public static Texture GetGlobalTexture(string propertyName) { return GetGlobal<Texture>(propertyName); }
    }
}
