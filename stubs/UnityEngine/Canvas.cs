// Stand-in for the Unity engine: Canvas, CanvasGroup and CanvasRenderer, the UI's drawing
// surfaces, and UIVertex. They keep what is set; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private Camera m_WorldCamera;

        public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }
    }

    public sealed class CanvasGroup : Component
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_Interactable = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    /// <summary>Added with every UI graphic, as the engine does.</summary>
    public sealed class CanvasRenderer : Component
    {
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}
