/*
 * Configures frame rate, physics step and render scale at startup, and exposes itself through a
 * static accessor. Awake records the native screen size and hands PlatformSettings a scale plus a
 * callback that deactivates the camera. Start then re-enables a deactivated camera one frame
 * later.
 */
using UnityEngine;
using System.Collections;

public class TargetFrameRate : MonoBehaviour
{
	private const int MaxAndroidResolution = 1000;

	public const int DEFAULT_TARGET_FPS = 30;
	private int TargetFPS = DEFAULT_TARGET_FPS;

	public static float FIXED_DELTA = 0.02f;
	
	[SerializeField] private Camera camera;

	private static TargetFrameRate _instance;
	public static TargetFrameRate instance()
	{
		return _instance;
	}
	
	public int GetTargetFPS()
	{
		return TargetFPS;
	}

	void Awake()
	{
		_instance = this;

		dortelor.tech.PlatformSettings.StoreNativeScreenDim(Screen.width, Screen.height);

		float scale = 1f;
		System.Action cb = null;
		int maxResolution = 1;
		if (Screen.width > Screen.height)
		{
			maxResolution = Screen.width;
		}
		else
		{
			maxResolution = Screen.height;
		}
		// Scales the longer screen side to 1000 pixels. For example, a 2000x1080 screen gives
		// 1000/2000 = 0.5.
		scale = MaxAndroidResolution / (float)maxResolution;

		cb = () =>
		{
			this.camera.gameObject.SetActive(false);
		};
		TargetFPS = DEFAULT_TARGET_FPS;
		dortelor.tech.PlatformSettings.SetDefaultScreenDim(scale, cb);
		
		// Unity ignores targetFrameRate while vSync is on, so vSync is turned off first.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = TargetFPS;

		Time.timeScale = 1f;
		Time.fixedDeltaTime = FIXED_DELTA;
	}
    
    void Start()
    {
        if(!this.camera.gameObject.activeSelf)
        {
            StartCoroutine(EnableCamera());
        }
    }
    private IEnumerator EnableCamera()
    {
        // Waits one frame before reactivating the camera.
        yield return null;
        this.camera.gameObject.SetActive(true);
	}
}
