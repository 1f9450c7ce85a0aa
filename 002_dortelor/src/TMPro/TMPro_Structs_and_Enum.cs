/*
 * Declares plain public value structs for text mesh data: per-vertex attributes, index records for
 * sprites, tags, pages and links, and a mesh container made of parallel arrays.
 */
using UnityEngine;
using UnityEngine.UI;


namespace TMPro
{
    public struct TMP_Vertex
    {
        public Vector3 position;
        public Vector2 uv;
        public Vector2 uv2;
        public Color32 color;
        public Vector3 normal;
        public Vector4 tangent;
    }
    
    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }

    /// <summary>
    /// Locates a tag in the text by its start index and length, and carries an int hash code
    /// alongside.
    /// </summary>
    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }

    /// <summary>
    /// Page range given by its first and last character index, with ascender, baseline and
    /// descender as float metrics.
    /// </summary>
    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }

    /// <summary>
    /// Its fields are array references, so copying this struct shares the same buffers instead of
    /// duplicating them.
    /// </summary>
    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Vector2[] uv0s;
        public Vector2[] uv2s;
        public Color32[] vertexColors;
        public Vector3[] normals;
		public Vector4[] tangents;

        public UIVertex[] uiVertices;       // UI Vertices
        /// <summary>
        /// Jagged array: each inner UIVertex array is a separate buffer and may have its own
        /// length.
        /// </summary>
        public UIVertex[][] meshArrays;     // UI Meshes / mesh arrays.
    }

    public struct TMP_LinkInfo
    {
        public int hashCode;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public int characterCount;
    }
}
