using UnityEngine;

/// <summary>
/// The rest of CardBattleFlow: growing the bounds of a hierarchy one object at a time.
/// </summary>
public partial class CardBattleFlow
{
    /// <summary>
    /// Adds the object's renderer bounds to fullBounds. The first bounds found replace fullBounds
    /// (validBounds turns true), later ones grow it; an object without a renderer adds nothing.
    /// </summary>
    void EncapsulateObjectBounds(GameObject obj, ref bool validBounds, ref Bounds fullBounds)
    {
        Renderer objRenderer = obj.GetComponent<Renderer>();
        if (objRenderer == null)
        {
            return;
        }

        if (!validBounds)
        {
            fullBounds = objRenderer.bounds;
            validBounds = true;
        }
        else
        {
            fullBounds.Encapsulate(objRenderer.bounds);
        }
    }
}
