using UnityEngine;

/// <summary>
/// A UI image drawn as a parallelogram: its top edge is shifted sideways by Skew (in pixels)
/// against its bottom edge, as behind the card select delta.
/// </summary>
public class SkewedImage : UnityEngine.UI.Image
{
	public float Skew;
}
