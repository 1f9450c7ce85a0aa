// Stand-in for the Unity engine: the UI Graphic base (written by the vendors helper because
// TextMeshPro's text component derives from it). It keeps its colour and draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
