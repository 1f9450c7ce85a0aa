using System.Collections;
using UnityEngine;

/// <summary>
/// Moves a UI object of a canvas onto the screen spot of an object of the 3D scene, so the UI
/// piece seems to become the world piece, then shows the world object in its place.
/// </summary>
public static class UIToWorldUtility
{
	/// <summary>
	/// X_ONLY sizes the UI object by the world object's on-screen width, keeping its aspect.
	/// </summary>
	public enum ScaleMethod
	{
		X_ONLY,
	}

	/// <summary>
	/// Takes one second of real time. The world object is hidden while the UI object travels and
	/// shown when it arrives; the UI object is then hidden and put back where it started.
	/// </summary>
	public static IEnumerator TransitionUIToWorldObject(GameObject uiObject, GameObject worldObject, Canvas canvas, Camera worldCamera, ScaleMethod scaleMethod)
	{
		const float timeAllowed = 1.0f;
		Camera uiCamera = canvas.worldCamera;

		Vector3 worldScreenPos = worldCamera.WorldToScreenPoint(worldObject.transform.position);
		Rect worldScreenRect = Interactivity.Util.ObjectBoundsAsScreenRect(GetBounds(worldObject), worldCamera);

		Vector3 startPos = uiObject.transform.position;
		Vector3 startScale = uiObject.transform.localScale;
		Vector3 startLocalPos = uiObject.transform.localPosition;

		// The UI object stays at its own depth from the UI camera.
		Vector3 uiScreenPos = uiCamera.WorldToScreenPoint(startPos);
		Vector3 endPos = uiCamera.ScreenToWorldPoint(new Vector3(worldScreenPos.x, worldScreenPos.y, uiScreenPos.z));

		Rect uiScreenRect = Interactivity.Util.ObjectBoundsAsScreenRect(GetBounds(uiObject), uiCamera);
		float scale = uiScreenRect.width > 0.0f ? worldScreenRect.width / uiScreenRect.width : 1.0f;
		Vector3 endScale = startScale * scale;

		worldObject.SetActive(false);
		float timeStart = Time.realtimeSinceStartup;
		float factor = 0.0f;
		while (factor < 1.0f)
		{
			factor = Mathf.Clamp01((Time.realtimeSinceStartup - timeStart) / timeAllowed);
			uiObject.transform.position = Vector3.Lerp(startPos, endPos, factor);
			uiObject.transform.localScale = Vector3.Lerp(startScale, endScale, factor);
			yield return null;
		}

		worldObject.SetActive(true);
		uiObject.SetActive(false);
		uiObject.transform.localPosition = startLocalPos;
		uiObject.transform.localScale = startScale;
	}

	/// <summary>
	/// Bounds of the object's renderers, or a point at its position when it has none.
	/// </summary>
	static Bounds GetBounds(GameObject obj)
	{
		Bounds bounds = new Bounds(obj.transform.position, Vector3.zero);
		bool first = true;
		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>(true))
		{
			if (first)
			{
				bounds = r.bounds;
				first = false;
			}
			else
			{
				bounds.Encapsulate(r.bounds);
			}
		}
		return bounds;
	}
}
