using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Turns an actor's head bone toward a target, blending the turn in at BlendSpeed per second.
	/// Reset drops the target and the blend.
	/// </summary>
	public class BlendLookAt : MonoBehaviour
	{
		public Transform Head;
		public Transform Target;
		public float BlendSpeed = 2.0f;

		float mWeight;

		public float Weight
		{
			get { return mWeight; }
		}

		public void Reset()
		{
			Target = null;
			mWeight = 0.0f;
		}

		void LateUpdate()
		{
			float goal = Target != null ? 1.0f : 0.0f;
			mWeight = Mathf.MoveTowards(mWeight, goal, BlendSpeed * Time.deltaTime);
			if (Head == null || Target == null)
			{
				return;
			}
			Vector3 toTarget = Target.position - Head.position;
			if (toTarget.sqrMagnitude < 1e-6f)
			{
				return;
			}
			Head.rotation = Quaternion.Slerp(Head.rotation, Quaternion.LookRotation(toTarget), mWeight);
		}
	}
}
