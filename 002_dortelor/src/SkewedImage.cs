using UnityEngine;

/// <summary>
/// The UI image behind the card select delta (drawn as a parallelogram in the game).
/// </summary>
public class SkewedImage : UnityEngine.UI.Image
{
}
