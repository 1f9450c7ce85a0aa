using UnityEngine;

/// <summary>
/// Base of every screen ScreenManager shows.
/// </summary>
public class UIScreen : MonoBehaviour
{
}
