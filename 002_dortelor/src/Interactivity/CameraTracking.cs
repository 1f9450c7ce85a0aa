using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Turns the camera to follow a target (the ball in flight). The turn eases in over the blend
	/// time given when tracking starts.
	/// </summary>
	public class CameraTracking : MonoBehaviour
	{
		Transform mTarget;
		float mBlendTime;
		float mElapsed;
		Quaternion mStartRotation;

		public void StartTracking(Transform target, float blendTime)
		{
			mTarget = target;
			mBlendTime = blendTime;
			mElapsed = 0.0f;
			mStartRotation = transform.rotation;
		}

		public void StopTracking()
		{
			mTarget = null;
		}

		void LateUpdate()
		{
			if (mTarget == null)
			{
				return;
			}
			mElapsed += Time.deltaTime;
			Vector3 toTarget = mTarget.position - transform.position;
			if (toTarget.sqrMagnitude < 1e-6f)
			{
				return;
			}
			Quaternion look = Quaternion.LookRotation(toTarget);
			float blend = mBlendTime > 0.0f ? Mathf.Clamp01(mElapsed / mBlendTime) : 1.0f;
			transform.rotation = Quaternion.Slerp(mStartRotation, look, blend);
		}
	}
}
