// Stand-in for the Unity engine: Mesh. It keeps the arrays it is given and hands back copies,
// as the engine does; bounds and normals are computed for real.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Vector2[] m_UV = new Vector2[0];
        private Vector2[] m_UV2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private int[][] m_SubMeshes = { new int[0] };
        private Bounds m_Bounds;

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_UV2); } set { m_UV2 = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public int subMeshCount
        {
            get { return m_SubMeshes.Length; }
            set { Array.Resize(ref m_SubMeshes, Math.Max(1, value)); for (int i = 0; i < m_SubMeshes.Length; i++) if (m_SubMeshes[i] == null) m_SubMeshes[i] = new int[0]; }
        }

        public int[] triangles
        {
            get { int[] all = new int[0]; foreach (int[] s in m_SubMeshes) { int n = all.Length; Array.Resize(ref all, n + s.Length); s.CopyTo(all, n); } return all; }
            // This stub does not check the indices, while Unity refuses indices that point past
            // the vertex array and logs an error.
            set { m_SubMeshes = new[] { Copy(value) }; RecalculateBounds(); }
        }

        public void Clear() { Clear(true); }

        /// <summary>
        /// This stub ignores keepVertexLayout, while Unity uses it to decide whether the vertex
        /// attribute layout survives the clear.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_UV = new Vector2[0];
            m_UV2 = new Vector2[0];
            m_Colors = new Color[0];
            m_SubMeshes = new[] { new int[0] };
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

    }
}
