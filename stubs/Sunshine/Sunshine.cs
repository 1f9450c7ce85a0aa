// Plain stand-in of the Sunshine shadow renderer: the controller keeps the light it casts
// shadows from; nothing is drawn.
using UnityEngine;

public class Sunshine : MonoBehaviour
{
    /// <summary>The directional light Sunshine renders shadows for.</summary>
    public Light SunLight;
}
