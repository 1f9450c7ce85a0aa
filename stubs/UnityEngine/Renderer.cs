// Stand-in for the Unity engine: renderers and the mesh holder. A renderer keeps its material
// (reading .material makes the renderer's own copy, as the engine does) and whether it is
// enabled; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_SharedMaterial;
        private bool m_OwnsMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The world-space box around the object's mesh (a point when it has none).</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.mesh == null) return new Bounds(transform.position, Vector3.zero);
                return filter.mesh.bounds.TransformedBy(transform);
            }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; m_OwnsMaterial = false; }
        }

        /// <summary>This renderer's own material: the shared one is copied on first use.</summary>
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial)
                {
                    m_SharedMaterial = m_SharedMaterial == null ? new Material((Shader)null) : new Material(m_SharedMaterial);
                    m_SharedMaterial.name += " (Instance)";
                    m_OwnsMaterial = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_OwnsMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }
}
