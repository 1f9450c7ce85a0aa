using UnityEngine;

/// <summary>
/// Keeps the background behind the screens: the flat 2D backdrop and how the root camera clears.
/// During a match's interactive part the 3D stadium shows instead, so the backdrop hides and the
/// root camera clears only depth.
/// </summary>
public class UIBackgroundCameraManagerBehaviour : MonoBehaviour
{
	public static UIBackgroundCameraManagerBehaviour Instance { get; private set; }

	public GameObject Background2D;
	public Camera RootCamera;

	CameraClearFlags mOriginalClearFlags;

	void Awake()
	{
		Instance = this;
		if (RootCamera != null)
		{
			mOriginalClearFlags = RootCamera.clearFlags;
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void SetBackground2DVisibility(bool visible)
	{
		if (Background2D != null)
		{
			Background2D.SetActive(visible);
		}
	}

	/// <summary>
	/// Back to the clear flags the root camera started with.
	/// </summary>
	public void SetRootCameraClearFlags()
	{
		SetRootCameraClearFlags(mOriginalClearFlags);
	}

	public void SetRootCameraClearFlags(CameraClearFlags clearFlags)
	{
		if (RootCamera != null)
		{
			RootCamera.clearFlags = clearFlags;
		}
	}

	public void SetInteractivityState(bool inInteractivity)
	{
		SetBackground2DVisibility(!inInteractivity);
		if (inInteractivity)
		{
			SetRootCameraClearFlags(CameraClearFlags.Depth);
		}
		else
		{
			SetRootCameraClearFlags();
		}
	}
}
