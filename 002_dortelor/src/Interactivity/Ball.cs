using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// The football of the interactive scene; the scene holds one and GetInstance finds it. Once
	/// launched the ball flies by itself on a ballistic arc under gravity (and the wind while one
	/// blows) until it comes down to GroundHeight, where it stops and raises BallHitGroundEvent.
	/// Attaching it to an actor stops the flight. HomeParent is where the ball lives when no actor
	/// holds it (its parent in the scene).
	/// </summary>
	public class Ball : MonoBehaviour
	{
		public float GroundHeight = 0.0f;

		public event BallHitGroundEventHandler BallHitGroundEvent;

		static Ball sInstance;

		Transform mHomeParent;

		Vector3 mVelocity;
		Vector3 mWind;
		bool mInFlight;

		public static GameObject GetInstance()
		{
			return sInstance != null ? sInstance.gameObject : null;
		}

		public bool IsInFlight
		{
			get { return mInFlight; }
		}

		public Transform HomeParent
		{
			get { return mHomeParent; }
		}

		public Vector3 Velocity
		{
			get { return mVelocity; }
		}

		/// <summary>
		/// Constant sideways acceleration added to gravity while the ball flies; zero for none.
		/// </summary>
		public Vector3 Wind
		{
			get { return mWind; }
			set { mWind = value; }
		}

		void Awake()
		{
			sInstance = this;
			mHomeParent = transform.parent;
		}

		void OnDestroy()
		{
			if (sInstance == this)
			{
				sInstance = null;
			}
		}

		public void Launch(Vector3 velocity)
		{
			mVelocity = velocity;
			mInFlight = true;
		}

		/// <summary>
		/// Throws the ball at speed on the flatter arc that reaches targetPos (wind left out) and
		/// returns the time the flight takes to get there.
		/// </summary>
		public float PassTo(Vector3 targetPos, float speed)
		{
			Vector3 flat = targetPos - transform.position;
			float height = flat.y;
			flat.y = 0.0f;
			float distance = flat.magnitude;
			float angle = Util.GetLowestLaunchAngle(speed, distance, height);

			Vector3 direction = distance > 0.0f ? flat / distance : Vector3.zero;
			Launch(direction * (speed * Mathf.Cos(angle)) + Vector3.up * (speed * Mathf.Sin(angle)));

			float horizontalSpeed = speed * Mathf.Cos(angle);
			return horizontalSpeed > 0.0f ? distance / horizontalSpeed : 0.0f;
		}

		public void Stop()
		{
			mInFlight = false;
			mVelocity = Vector3.zero;
		}

		void Update()
		{
			if (!mInFlight)
			{
				return;
			}

			float dt = Time.deltaTime;
			Vector3 acceleration = Vector3.down * Util.Gravity + mWind;
			Vector3 position = transform.position + mVelocity * dt + acceleration * (0.5f * dt * dt);
			mVelocity += acceleration * dt;

			if (position.y <= GroundHeight && mVelocity.y < 0.0f)
			{
				position.y = GroundHeight;
				transform.position = position;
				Stop();
				if (BallHitGroundEvent != null)
				{
					BallHitGroundEvent();
				}
				return;
			}
			transform.position = position;
		}
	}
}
