using System;
using System.Collections;
using UnityEngine;
using SportsData;

namespace Interactivity
{
	/// <summary>
	/// The field goal. The ball is spotted the kick's distance (in yards, by difficulty) in front of
	/// the goal posts and a wind blows across the field. A swing bar's needle runs to and fro; the
	/// user taps while it is in a zone: the middle zone picks the first target, the zones around it
	/// the next ones (as many zones as targets the card earns); a tap outside every zone misses
	/// (in a tutorial the user may tap again), and no tap in time misses too. The kick is aimed so
	/// that, with the wind, the ball passes over the crossbar between the posts when the moment
	/// succeeded and wide of a post when it failed; TrajectoryPredictor3D works out where the kick
	/// crosses the goal line.
	/// </summary>
	public class FieldGoalGameScript : FootballGameScript
	{
		/// <summary>
		/// Centre of the goal at ground level; its forward points from the goal to the kicker.
		/// </summary>
		public Transform GoalPosts;
		public TrajectoryPredictor3D Predictor;

		public float KickSpeed = 27.0f;
		/// <summary>
		/// Kick distance in yards, indexed by difficulty level.
		/// </summary>
		public int[] KickYardsByDifficulty = new int[] { 20, 27, 34, 41, 48, 53, 58 };
		/// <summary>
		/// Strongest wind in miles per hour; 1 mph pushes the ball at WindAcceleration m/s2.
		/// </summary>
		public int MaxWindForce = 15;
		public float WindAcceleration = 0.1f;
		/// <summary>
		/// Seconds the needle takes across the bar and back.
		/// </summary>
		public float SwingBarPeriod = 1.6f;
		/// <summary>
		/// Half width (fraction of the bar) of the middle zone; each further zone is as wide again.
		/// </summary>
		public float SwingZoneHalfWidth = 0.06f;

		public event Action OnTapComplete;
		/// <summary>
		/// The swing bar appears in a tutorial moment. A listener (the field goal tutorial) gets the
		/// callback that starts the needle; the play stays frozen until the callback runs.
		/// </summary>
		public event Action<Action> OnSwingBarVisible;
		public event Action OnSwingBarMissed;

		float mSwingBarValue;
		Vector3 mWind;

		/// <summary>
		/// Needle position on the swing bar, 0 (left end) to 1 (right end).
		/// </summary>
		public float SwingBarValue
		{
			get { return mSwingBarValue; }
		}

		protected override void OnResetGame()
		{
			if (mTargets != null)
			{
				HideTargets();
			}
			GameObject ball = Ball.GetInstance();
			Ball ballScript = ball.GetComponent<Ball>();
			ballScript.Stop();
			ball.transform.SetParent(ballScript.HomeParent, true);
			ballScript.Wind = Vector3.zero;
			mSwingBarValue = 0.0f;
		}

		protected override IEnumerator PlayRound()
		{
			InteractivityCanvas canvas = Canvas;
			DifficultyLevel difficulty = GetDifficultyLevel();
			int yards = KickYardsByDifficulty[Mathf.Clamp((int)difficulty, 0, KickYardsByDifficulty.Length - 1)];
			int windForce = UnityEngine.Random.Range(0, MaxWindForce + 1);
			Vector3 windDirection = GoalPosts.right * (Util.RandBool() ? 1.0f : -1.0f);
			mWind = windDirection * (windForce * WindAcceleration);

			Ball ball = Ball.GetInstance().GetComponent<Ball>();
			Vector3 spot = GoalPosts.position + GoalPosts.forward * (yards * FootballUtil.sYardsToMeters);
			spot.y = ball.GroundHeight;
			ball.transform.position = spot;

			canvas.UpdateYards(yards, difficulty, IsTutorial());
			canvas.UpdateWind(windForce);
			canvas.UpdateYardsAndWindUI();
			canvas.WindUI.SetWind(windDirection, windForce);
			canvas.ShowWindAndYards();
			canvas.RunFieldGoalInto(null);

			Vector3 crossbarCentre = GoalPosts.position + Vector3.up * FootballUtil.sFieldGoalCrossBarY;
			ShowTargets(crossbarCentre + Vector3.up * FootballUtil.sFieldGoalCrossBarY * 0.5f, GoalPosts.right * FootballUtil.sFieldGoalPostX * 0.5f, Util.Tuning.FootballPassingGame.TargetMomentScale);

			if (IsTutorial() && OnSwingBarVisible != null)
			{
				bool resumed = false;
				TimeKeeperScript.Instance.SetTimeScale(0.0f, 0.0f);
				OnSwingBarVisible(() => { resumed = true; });
				while (!resumed)
				{
					yield return null;
				}
				TimeKeeperScript.Instance.SetTimeScale(1.0f, 0.0f);
			}

			FootballManager.SetPauseAllowed(true);
			NetTrigger chosen = null;
			float timeout = Util.Tuning.GeneralTuning.AttemptTimeOutTime;
			float elapsed = 0.0f;
			while (elapsed < timeout)
			{
				mSwingBarValue = Mathf.PingPong(elapsed * 2.0f / SwingBarPeriod, 1.0f);
				FootballManager.GameTimerUI.SetTimeLeft(timeout - elapsed);
				if (Time.timeScale > 0.0f && Util.GetInputDown())
				{
					int zone = Mathf.FloorToInt(Mathf.Abs(mSwingBarValue - 0.5f) / SwingZoneHalfWidth);
					if (zone < mTargets.ShownTargets.Count)
					{
						chosen = mTargets.ShownTargets[zone];
						break;
					}
					if (OnSwingBarMissed != null)
					{
						OnSwingBarMissed();
					}
					if (!IsTutorial())
					{
						break;
					}
				}
				elapsed += Time.deltaTime;
				yield return null;
			}
			if (OnTapComplete != null)
			{
				OnTapComplete();
			}

			yield return StartCoroutine(ResolveTarget(chosen));
			HideTargets();
			canvas.HideWindAndYards();

			yield return StartCoroutine(Kick(ball, crossbarCentre));
			canvas.RunFieldGoalOutro();
		}

		/// <summary>
		/// Aims over the middle of the crossbar for a good kick, a post's width wide of the near post
		/// for a miss, and leans the aim into the wind by the drift the wind gives over the flight.
		/// The wait lasts until the ball comes down.
		/// </summary>
		IEnumerator Kick(Ball ball, Vector3 crossbarCentre)
		{
			Vector3 start = ball.transform.position;
			Vector3 aim = crossbarCentre + Vector3.up * FootballUtil.sFieldGoalCrossBarY * 0.5f;
			if (!mResult)
			{
				aim += GoalPosts.right * (FootballUtil.sFieldGoalPostX * 2.0f * (Util.RandBool() ? 1.0f : -1.0f));
			}

			Vector3 velocity = LaunchVelocity(start, aim);
			Vector3 gravity = Vector3.down * Util.Gravity;
			if (Predictor != null)
			{
				Predictor.Predict(start, velocity, gravity, GoalPosts.position, GoalPosts.forward, 10.0f);
				float drift = Vector3.Dot(0.5f * mWind * Predictor.PlaneHitTime * Predictor.PlaneHitTime, GoalPosts.right);
				velocity = LaunchVelocity(start, aim - GoalPosts.right * drift);
				Predictor.Predict(start, velocity, gravity + mWind, GoalPosts.position, GoalPosts.forward, 10.0f);
				bool good = Predictor.HitsPlane && Predictor.PlaneHitPoint.y > crossbarCentre.y
					&& Mathf.Abs(Vector3.Dot(Predictor.PlaneHitPoint - GoalPosts.position, GoalPosts.right)) < FootballUtil.sFieldGoalPostX;
				Debug.Log("Field goal kick crosses the goal line at " + Predictor.PlaneHitPoint + (good ? ": good" : ": no good"));
			}

			ball.Wind = mWind;
			ball.Launch(velocity);
			while (ball.IsInFlight)
			{
				yield return null;
			}
			ball.Wind = Vector3.zero;
		}

		/// <summary>
		/// Velocity at KickSpeed on the flatter arc that reaches the point (no wind).
		/// </summary>
		Vector3 LaunchVelocity(Vector3 start, Vector3 point)
		{
			Vector3 flat = point - start;
			float height = flat.y;
			flat.y = 0.0f;
			float angle = Util.GetLowestLaunchAngle(KickSpeed, flat.magnitude, height);
			return flat.normalized * (KickSpeed * Mathf.Cos(angle)) + Vector3.up * (KickSpeed * Mathf.Sin(angle));
		}

		protected override void PresentScore(int score)
		{
			if (score > 0)
			{
				Canvas.RunFieldGoalScoreEvent(Moment);
			}
			else
			{
				base.PresentScore(score);
			}
		}
	}
}
