using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Lets an actor hold one object (the ball) on a mount node. Detaching gives the object back to
	/// the parent it had before (the ball to its home) and, for the ball, throws it with the given
	/// velocity. Once another actor took the object, detaching here leaves it alone.
	/// </summary>
	public class AttachObjectScript : MonoBehaviour
	{
		GameObject mAttached;
		Transform mPreviousParent;
		Transform mMount;

		public GameObject AttachedObject
		{
			get { return mAttached; }
		}

		/// <summary>
		/// With snapToMount the object takes the mount's position and rotation; otherwise it keeps
		/// where it is in the world.
		/// </summary>
		public void Attach(GameObject obj, Transform mountNode, bool snapToMount)
		{
			Ball ball = obj.GetComponent<Ball>();
			if (ball != null)
			{
				ball.Stop();
			}

			mPreviousParent = ball != null ? ball.HomeParent : obj.transform.parent;
			mMount = mountNode;
			obj.transform.SetParent(mountNode, !snapToMount);
			if (snapToMount)
			{
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
			}
			mAttached = obj;
		}

		public void Detach(Vector3 direction, float speed)
		{
			if (mAttached == null)
			{
				return;
			}

			GameObject obj = mAttached;
			mAttached = null;
			if (obj.transform.parent != mMount)
			{
				return;
			}
			obj.transform.SetParent(mPreviousParent, true);

			Ball ball = obj.GetComponent<Ball>();
			if (ball != null)
			{
				ball.Launch(direction.normalized * speed);
			}
		}
	}
}
