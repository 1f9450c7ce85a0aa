// Stand-in for the Unity engine: the UI Graphic base and Image. A graphic keeps its colour and
// material; marking its vertices dirty hands a quad of its rect to its vertex effects, as a
// rebuild would. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }

        /// <summary>Rebuilds the graphic's quad at once and runs the effects on this object over it.</summary>
        public virtual void SetVerticesDirty()
        {
            RectTransform rt = transform as RectTransform;
            Rect r = rt == null ? new Rect(0f, 0f, 0f, 0f) : rt.rect;
            Color32 c = m_Color;
            List<UIVertex> quad = new List<UIVertex>
            {
                new UIVertex { position = new Vector3(r.xMin, r.yMin), color = c },
                new UIVertex { position = new Vector3(r.xMin, r.yMax), color = c },
                new UIVertex { position = new Vector3(r.xMax, r.yMax), color = c },
                new UIVertex { position = new Vector3(r.xMax, r.yMin), color = c }
            };
            foreach (BaseVertexEffect effect in GetComponents<BaseVertexEffect>()) effect.ModifyVertices(quad);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }
}
