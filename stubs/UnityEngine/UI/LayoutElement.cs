// Stand-in for the Unity engine: the UI LayoutElement. It keeps the sizes set on it; no layout is
// computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public virtual float minWidth { get; set; } = -1f;
        public virtual float preferredWidth { get; set; } = -1f;
    }
}
