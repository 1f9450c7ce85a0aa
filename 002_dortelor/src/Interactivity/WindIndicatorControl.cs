using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// The wind indicator of the interactivity canvas: its arrow turns to the direction the wind
	/// blows in, seen from above with the field's +Z pointing up the screen.
	/// </summary>
	public class WindIndicatorControl : MonoBehaviour
	{
		public RectTransform Arrow;

		int mWindForce;

		public int WindForce
		{
			get { return mWindForce; }
		}

		public void SetWind(Vector3 direction, int force)
		{
			mWindForce = force;
			if (Arrow != null)
			{
				float angle = Mathf.Atan2(-direction.x, direction.z) * Mathf.Rad2Deg;
				Arrow.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
			}
		}
	}
}
