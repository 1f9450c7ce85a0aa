// Stand-in for the Unity engine: the base of UI vertex effects. A graphic runs the effects on its
// object when its vertices are rebuilt (Graphic.SetVerticesDirty).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseVertexEffect : UIBehaviour
    {
        public abstract void ModifyVertices(List<UIVertex> verts);
    }
}
