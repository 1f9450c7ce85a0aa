// Stand-in for ClockStone Audio Toolkit's AudioController (the game's sound player): nothing is
// played on this host, so there is never a sound to stop.
using UnityEngine;

public class AudioController : MonoBehaviour
{
	/// <summary>
	/// Stops every sound, fading out over fadeOut seconds.
	/// </summary>
	public static void StopAll(float fadeOut)
	{
	}
}
