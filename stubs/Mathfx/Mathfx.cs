// Replacement of the Mathfx interpolation helpers: only what the game calls.
using UnityEngine;

public static class Mathfx
{
    /// <summary>
    /// Eases in and out between start and end: value (0..1) is smoothed by 3v^2 - 2v^3.
    /// </summary>
    public static float Hermite(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }
}
