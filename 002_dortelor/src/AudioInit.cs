using UnityEngine;

/// <summary>
/// Sets up the game's audio controller.
/// </summary>
public static class AudioInit
{
	/// <summary>
	/// Replaces the audio controller with a fresh one, so a reboot starts with no sound playing.
	/// </summary>
	public static void ReLoadAudio()
	{
		var existing = (AudioController)Object.FindObjectOfType(typeof(AudioController));
		if (existing != null)
			Object.Destroy(existing.gameObject);

		var go = new GameObject("AudioController");
		Object.DontDestroyOnLoad(go);
		go.AddComponent<AudioController>();
	}
}
