using UnityEngine;

/// <summary>
/// Android's immersive full-screen mode (system bars hidden), applied again after an outside view
/// such as an ad was shown over the game.
/// </summary>
public static class AndroidImmersiveMode
{
	// View.SYSTEM_UI_FLAG_LAYOUT_STABLE | LAYOUT_HIDE_NAVIGATION | LAYOUT_FULLSCREEN |
	// HIDE_NAVIGATION | FULLSCREEN | IMMERSIVE_STICKY
	private const int ImmersiveFlags = 0x100 | 0x200 | 0x400 | 0x2 | 0x4 | 0x1000;

	public static void Refresh()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity == null)
				return;

			AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow");
			AndroidJavaObject decorView = window.Call<AndroidJavaObject>("getDecorView");
			decorView.Call("setSystemUiVisibility", ImmersiveFlags);
		}
	}
}
