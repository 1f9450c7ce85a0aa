using UnityEngine;

/// <summary>
/// Sets up the game's audio controller.
/// </summary>
public static class AudioInit
{
	/// <summary>
	/// Replaces the audio controller with a fresh copy of the scene's one (its categories kept), so
	/// a reboot starts with no sound playing.
	/// </summary>
	public static void ReLoadAudio()
	{
		var existing = (AudioController)Object.FindObjectOfType(typeof(AudioController));
		GameObject go;
		if (existing != null)
		{
			go = (GameObject)Object.Instantiate(existing.gameObject);
			Object.Destroy(existing.gameObject);
		}
		else
		{
			go = new GameObject("AudioController");
			go.AddComponent<AudioController>();
		}
		Object.DontDestroyOnLoad(go);
	}
}
