// Stand-in for the Unity engine: Camera. It keeps its settings and does the projection math
// between world and screen (perspective or orthographic, over its viewport rect on the screen the
// host part set); nothing is rendered, but each frame every enabled camera sends the scripts on
// its object OnPreRender and OnPostRender, as the engine does around drawing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private float m_Depth;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private bool m_HDR;
        [SerializeField] private bool m_UseOcclusionCulling = true;
        [SerializeField] private DepthTextureMode m_DepthTextureMode;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public bool hdr { get { return m_HDR; } set { m_HDR = value; } }
        public bool useOcclusionCulling { get { return m_UseOcclusionCulling; } set { m_UseOcclusionCulling = value; } }
        public DepthTextureMode depthTextureMode { get { return m_DepthTextureMode; } set { m_DepthTextureMode = value; } }

        private Rect PixelRect
        {
            get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
        }

        // Half the height and width of the view at distance z in front of the camera.
        private Vector2 HalfExtents(float z)
        {
            Rect pr = PixelRect;
            float aspect = pr.height == 0f ? 1f : pr.width / pr.height;
            float halfHeight = m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        /// <summary>Would render the camera's view now: nothing is drawn.</summary>
        public void Render() { }

        /// <summary>The frame's rendering: the enabled cameras by depth, each one's scripts told before and after.</summary>
        internal static void RenderAll()
        {
            List<Camera> cameras = new List<Camera>();
            foreach (Object o in FindObjectsOfType(typeof(Camera)))
            {
                if (((Camera)o).isActiveAndEnabled) cameras.Add((Camera)o);
            }
            cameras.Sort((a, b) => a.m_Depth.CompareTo(b.m_Depth));
            foreach (Camera c in cameras)
            {
                SendToScripts(c, "OnPreRender");
                SendToScripts(c, "OnPostRender");
            }
        }

        private static void SendToScripts(Camera c, string message)
        {
            foreach (MonoBehaviour mb in c.GetComponents<MonoBehaviour>())
            {
                if (mb.isActiveAndEnabled) Messages.Call(mb, message);
            }
        }

        /// <summary>Screen pixels (x, y) and the distance in front of the camera (z).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            Rect pr = PixelRect;
            float nx = half.x == 0f ? 0f : local.x / half.x;
            float ny = half.y == 0f ? 0f : local.y / half.y;
            return new Vector3(pr.x + (nx + 1f) * 0.5f * pr.width, pr.y + (ny + 1f) * 0.5f * pr.height, local.z);
        }

        /// <summary>The world point at screen pixels (x, y), z units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pr = PixelRect;
            float nx = pr.width == 0f ? 0f : (position.x - pr.x) / pr.width * 2f - 1f;
            float ny = pr.height == 0f ? 0f : (position.y - pr.y) / pr.height * 2f - 1f;
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3(nx * half.x, ny * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }
}
