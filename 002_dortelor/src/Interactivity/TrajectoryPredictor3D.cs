using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Predicts the path of a ball launched with a velocity under a constant acceleration (gravity
	/// plus wind): p(t) = p0 + v t + a t^2 / 2. It finds where the ball first
	/// crosses a plane (the goal line), then tells TrajectoryPredicted.
	/// </summary>
	public class TrajectoryPredictor3D : MonoBehaviour
	{
		public event TrajectoryPredictedEventHandler TrajectoryPredicted;

		public bool HitsPlane { get; private set; }
		public Vector3 PlaneHitPoint { get; private set; }
		public float PlaneHitTime { get; private set; }

		public static Vector3 PositionAt(Vector3 start, Vector3 velocity, Vector3 acceleration, float time)
		{
			return start + velocity * time + acceleration * (0.5f * time * time);
		}

		/// <summary>
		/// The plane is given by a point on it and its normal; only crossings within maxTime count.
		/// With no crossing the hit point is where the ball is at maxTime.
		/// </summary>
		public void Predict(Vector3 start, Vector3 velocity, Vector3 acceleration, Vector3 planePoint, Vector3 planeNormal, float maxTime)
		{
			// n.(p(t) - q) = 0 is the quadratic a t^2 + b t + c = 0 below.
			float a = 0.5f * Vector3.Dot(planeNormal, acceleration);
			float b = Vector3.Dot(planeNormal, velocity);
			float c = Vector3.Dot(planeNormal, start - planePoint);

			float hitTime = -1.0f;
			if (Mathf.Abs(a) < 1e-6f)
			{
				if (Mathf.Abs(b) > 1e-6f)
				{
					hitTime = -c / b;
				}
			}
			else
			{
				float discriminant = b * b - 4.0f * a * c;
				if (discriminant >= 0.0f)
				{
					float root = Mathf.Sqrt(discriminant);
					float t1 = (-b - root) / (2.0f * a);
					float t2 = (-b + root) / (2.0f * a);
					float first = Mathf.Min(t1, t2);
					float second = Mathf.Max(t1, t2);
					hitTime = first >= 0.0f ? first : second;
				}
			}

			HitsPlane = hitTime >= 0.0f && hitTime <= maxTime;
			PlaneHitTime = HitsPlane ? hitTime : maxTime;
			PlaneHitPoint = PositionAt(start, velocity, acceleration, PlaneHitTime);

			if (TrajectoryPredicted != null)
			{
				TrajectoryPredicted(this);
			}
		}
	}
}
