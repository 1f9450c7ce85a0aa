using UnityEngine;

public class GenUIRectTransformFixup : MonoBehaviour
{
    /// <summary>
    /// Stretches the rect to fill its parent: anchors span 0 to 1, with zero size offset, zero
    /// position and unit scale.
    /// </summary>
    void Awake()
    {
        this.RectTransform().anchoredPosition3D = Vector3.zero;
		this.RectTransform().localScale = Vector3.one;

        this.RectTransform().anchorMin = Vector2.zero;
        this.RectTransform().anchorMax = Vector2.one;

        this.RectTransform().sizeDelta = Vector2.zero;

        DestroyImmediate(this); // Remove this behavior, as it:
                                // a) was only required for fixup
                                // b) will continue to run
                                //    and change settings that would
                                //    do damage each Update.

    }

    void Update() { }
}
