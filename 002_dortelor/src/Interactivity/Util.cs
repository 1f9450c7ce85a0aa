using UnityEngine;
using dalnevex.soccer;
using SportsData;

namespace Interactivity
{
	/// <summary>
	/// Helpers of the interactive moments: ballistic launch angles, screen/world conversions,
	/// pointer input and the interactivity tuning.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// Downward acceleration the ball flies under, in metres per second squared.
		/// </summary>
		public const float Gravity = 9.81f;

		/// <summary>
		/// The interactivity tunables of the loaded tuning.
		/// </summary>
		public static InteractivityTunables Tuning
		{
			get
			{
				return GameStateManager.Instance.tuning.interactivitytunables.Tunables;
			}
		}

		/// <summary>
		/// Angle in radians above the horizon that carries a projectile launched at speed over the
		/// horizontal distance while it rises by height (negative when it drops). Of the two
		/// solutions high picks the lob. When the speed cannot reach the point, 45 degrees (the
		/// farthest throw) is returned.
		/// </summary>
		public static float GetLaunchAngle(float speed, float distance, float height, bool high)
		{
			if (distance <= 0.0f)
			{
				return (height >= 0.0f ? 90.0f : -90.0f) * Mathf.Deg2Rad;
			}

			float speedSq = speed * speed;
			float discriminant = speedSq * speedSq - Gravity * (Gravity * distance * distance + 2.0f * height * speedSq);
			if (discriminant < 0.0f)
			{
				return 45.0f * Mathf.Deg2Rad;
			}

			float root = Mathf.Sqrt(discriminant);
			float tangent = (speedSq + (high ? root : -root)) / (Gravity * distance);
			return Mathf.Atan(tangent);
		}

		/// <summary>
		/// The flatter of the two launch angles.
		/// </summary>
		public static float GetLowestLaunchAngle(float speed, float distance, float height)
		{
			return GetLaunchAngle(speed, distance, height, false);
		}

		/// <summary>
		/// Screen rectangle covering the eight corners of the bounds as the camera sees them.
		/// </summary>
		public static Rect ObjectBoundsAsScreenRect(Bounds bounds, Camera camera)
		{
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
			for (int i = 0; i < 8; ++i)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
				Vector3 screen = camera.WorldToScreenPoint(corner);
				xMin = Mathf.Min(xMin, screen.x);
				yMin = Mathf.Min(yMin, screen.y);
				xMax = Mathf.Max(xMax, screen.x);
				yMax = Mathf.Max(yMax, screen.y);
			}
			return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
		}

		/// <summary>
		/// The point of camera2's world that shows on screen where camera1 shows worldPos, at the
		/// depth (from camera2) of depthReference.
		/// </summary>
		public static Vector3 TranslateCamera1WorldPosToCamera2WorldPos(Camera camera1, Vector3 worldPos, Camera camera2, Vector3 depthReference)
		{
			Vector3 screenPos = camera1.WorldToScreenPoint(worldPos);
			screenPos.z = camera2.WorldToScreenPoint(depthReference).z;
			return camera2.ScreenToWorldPoint(screenPos);
		}

		/// <summary>
		/// A finger is down or the mouse button held.
		/// </summary>
		public static bool CanGetInputPosition()
		{
			return Input.touchCount > 0 || Input.GetMouseButton(0);
		}

		/// <summary>
		/// Screen position of the first finger, else of the mouse.
		/// </summary>
		public static Vector3 GetInputPosition()
		{
			if (Input.touchCount > 0)
			{
				return Input.GetTouch(0).position;
			}
			return Input.mousePosition;
		}

		/// <summary>
		/// A finger or the mouse button went down this frame.
		/// </summary>
		public static bool GetInputDown()
		{
			if (Input.touchCount > 0)
			{
				return Input.GetTouch(0).phase == TouchPhase.Began;
			}
			return Input.GetMouseButtonDown(0);
		}

		/// <summary>
		/// Depth-first search below parent for a descendant with the given name.
		/// </summary>
		public static Transform FindChildRecursive(Transform parent, string name)
		{
			for (int i = 0; i < parent.childCount; ++i)
			{
				Transform child = parent.GetChild(i);
				if (child.name == name)
				{
					return child;
				}
				Transform found = FindChildRecursive(child, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static bool RandBool()
		{
			return Random.value > 0.5f;
		}
	}
}
