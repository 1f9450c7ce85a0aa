// Stand-in for the Unity engine: colliders, Rigidbody, Physics, rays and layers. Colliders keep
// their shapes and Physics.Raycast tests rays against the sphere and box colliders of active
// objects; no body moves (nothing is simulated).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The world-space box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // The distance along the ray to the collider's surface, or a negative number for a miss.
        internal virtual float Intersect(Ray ray) { return -1f; }

        internal static float MaxScale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    public sealed class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        private float WorldRadius { get { return m_Radius * MaxScale(transform); } }

        public override Bounds bounds
        {
            get { float r = WorldRadius; return new Bounds(transform.TransformPoint(m_Center), new Vector3(2f * r, 2f * r, 2f * r)); }
        }

        internal override float Intersect(Ray ray)
        {
            Vector3 oc = ray.origin - transform.TransformPoint(m_Center);
            float r = WorldRadius;
            float b = Vector3.Dot(oc, ray.direction);
            float c = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - c;
            if (disc < 0f) return -1f;
            float root = Mathf.Sqrt(disc);
            float t = -b - root;
            // This stub returns the exit distance as a hit when the ray starts inside the sphere,
            // while Unity's raycasts miss a collider that contains the ray's origin.
            return t >= 0f ? t : -b + root;
        }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        public override Bounds bounds
        {
            get { return new Bounds(m_Center, m_Size).TransformedBy(transform); }
        }

        // Slab test in the box's own space; the distance is measured back in world space.
        internal override float Intersect(Ray ray)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - m_Center;
            Vector3 d = transform.InverseTransformDirection(ray.direction);
            Vector3 ls = transform.lossyScale;
            d = new Vector3(d.x / ls.x, d.y / ls.y, d.z / ls.z);
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = Mathf.Abs(m_Size[i]) * 0.5f;
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < -half || o[i] > half) return -1f;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            if (tMax < tMin || tMax < 0f) return -1f;
            // As with spheres, a ray that starts inside the box returns tMax, a hit here, where
            // Unity reports none.
            return tMin >= 0f ? tMin : tMax;
        }
    }

    /// <summary>
    /// A capsule keeps the base class's zero-size bounds at its position, and Physics.Raycast never
    /// hits it here, unlike Unity.
    /// </summary>
    public sealed class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public int direction { get { return m_Direction; } set { m_Direction = value; } }
    }

    public sealed class Rigidbody : Component
    {
        /// <summary>
        /// This stub does nothing with the torque, while Unity applies it to the body.
        /// </summary>
        public void AddTorque(float x, float y, float z) { }
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        /// <summary>The nearest enabled sphere or box collider of an active object on the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            // This stub does not check layers, so objects on Ignore Raycast are hit too, unlike
            // Unity's default raycast mask.
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (!c.enabled) continue;
                float t = c.Intersect(ray);
                if (t < 0f || (hit && t >= hitInfo.distance)) continue;
                hit = true;
                hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c };
            }
            return hit;
        }
    }

    public struct LayerMask
    {
        // The engine's own layers; the project's layers (8..31) are given out to new names in turn.
        private static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32) return string.Empty;
            lock (s_Names)
            {
                return s_Names[layer] ?? string.Empty;
            }
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                int index = System.Array.IndexOf(s_Names, layerName);
                if (index >= 0) return index;
                // This stub gives an unknown name the next free slot from 8 on, while Unity
                // returns -1 for a layer the project does not define.
                for (int i = 8; i < 32; i++)
                {
                    if (s_Names[i] != null) continue;
                    s_Names[i] = layerName;
                    return i;
                }
                return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cube = 3
    }
}
