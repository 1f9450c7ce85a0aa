using System.Collections;
using UnityEngine;
using SportsData;

namespace Interactivity
{
	/// <summary>
	/// The pass knockdown: the opponent's quarterback throws to his receiver and the user's
	/// defender (Player) goes for the ball. The targets hang on the ball's path, where the ball
	/// will be a moment before it reaches the receiver. The user swipes from the defender to a
	/// target; the swipe picks the target once it has covered the whole way from the defender to
	/// it on screen (sideways movement does not count). No swipe before the ball arrives misses.
	/// When the moment succeeded the defender knocks the ball down; else the receiver catches it.
	/// The quarterback winds up and throws; the ball leaves the hand on the throw clip event
	/// ("launchMoment").
	/// </summary>
	public class PassKnockdownGameScript : FootballGameScript
	{
		public QuarterbackScript Quarterback;
		public PassReceiverScript Receiver;
		/// <summary>
		/// The user's defender.
		/// </summary>
		public GameActorScript Player;

		/// <summary>
		/// The targets are up in a tutorial moment. A listener (the pass knockdown tutorial) gets the
		/// callback that resumes the play; the play stays frozen until it runs.
		/// </summary>
		public event System.Action<System.Action> OnTargetVisible;
		/// <summary>
		/// The swipe reached a target.
		/// </summary>
		public event System.Action<BallSwipeDirection> OnSwipeComplete;

		public override void Setup(InteractivityManager manager, dalnevex.soccer.InteractivityInputData inputData)
		{
			KeepStartPoses(Quarterback, Receiver, Player);
			base.Setup(manager, inputData);
		}

		protected override void OnResetGame()
		{
			if (mTargets != null)
			{
				HideTargets();
			}
			Quarterback.Reset();
			Receiver.Reset();
			Player.Reset();
			RestoreStartPoses();
			Quarterback.AttachBall(null);
		}

		protected override IEnumerator PlayRound()
		{
			PassKnockdownGameTunables tuning = Util.Tuning.PassKnockdownGame;

			Quarterback.SetCamera(InteractivityCamera);
			Quarterback.Begin();
			Receiver.Begin();
			Player.Begin();

			Vector3 catchPoint = Receiver.transform.position + FootballUtil.Vector3Tunable(tuning.HighOffset);
			bool launched = false;
			BallLaunchedEventHandler onLaunch = (Vector3 direction, float speed) => { launched = true; };
			Quarterback.BallLaunchedEvent += onLaunch;
			Quarterback.StopToThrow();
			float flightTime = Quarterback.PassTo(catchPoint, tuning.BallSpeed);
			while (!launched)
			{
				yield return null;
			}
			Quarterback.BallLaunchedEvent -= onLaunch;

			// Where the ball will be when the defender must act, a little before it arrives.
			Ball ball = Ball.GetInstance().GetComponent<Ball>();
			float actBefore = tuning.TimeBeforeImpactToAct_Success != null && tuning.TimeBeforeImpactToAct_Success.Length > 0 ? tuning.TimeBeforeImpactToAct_Success[0] : 0.0f;
			float actTime = Mathf.Max(flightTime - actBefore, 0.0f);
			Vector3 actPoint = TrajectoryPredictor3D.PositionAt(ball.transform.position, ball.Velocity, Vector3.down * Util.Gravity, actTime);
			ShowTargets(actPoint, Receiver.transform.right * tuning.LineXSpacing, tuning.TargetMomentScale);

			if (IsTutorial() && OnTargetVisible != null)
			{
				bool resumed = false;
				TimeKeeperScript.Instance.SetTimeScale(0.0f, 0.0f);
				OnTargetVisible(() => { resumed = true; });
				while (!resumed)
				{
					yield return null;
				}
				TimeKeeperScript.Instance.SetTimeScale(1.0f, 0.0f);
			}

			FootballManager.SetPauseAllowed(true);
			NetTrigger chosen = null;
			float elapsed = 0.0f;
			while (chosen == null && elapsed < flightTime)
			{
				if (Time.timeScale > 0.0f && Util.CanGetInputPosition())
				{
					chosen = SwipedTarget(Util.GetInputPosition());
				}
				elapsed += Time.deltaTime;
				yield return null;
			}
			if (chosen != null && OnSwipeComplete != null)
			{
				OnSwipeComplete(BallSwipeDirection.LowLeft);
			}

			yield return StartCoroutine(ResolveTarget(chosen));
			HideTargets();

			if (mResult)
			{
				Vector3 away = ball.transform.position - Player.transform.position;
				away.y = 0.0f;
				ball.Launch((away.normalized + Vector3.down) * Util.Tuning.FootballPassReceivingGame.BallKnockdownForce);
				Receiver.mAIState = PassReceiverScript.AIState.Idle;
			}
			else
			{
				yield return StartCoroutine(WaitGameTime(Mathf.Max(flightTime - elapsed, 0.0f)));
				Receiver.AttachBall(null);
			}
			yield return StartCoroutine(WaitGameTime(tuning.FeedbackTime));
		}

		/// <summary>
		/// The target the input has reached along the screen line from the defender to it: the
		/// input's offset from the defender, projected on that line, is at least the line's length.
		/// </summary>
		NetTrigger SwipedTarget(Vector3 inputPos)
		{
			Vector3 playerScreen = InteractivityCamera.WorldToScreenPoint(Player.transform.position);
			Vector2 input = new Vector2(inputPos.x - playerScreen.x, inputPos.y - playerScreen.y);
			foreach (NetTrigger target in mTargets.ShownTargets)
			{
				Vector3 targetScreen = InteractivityCamera.WorldToScreenPoint(target.transform.position);
				Vector2 path = new Vector2(targetScreen.x - playerScreen.x, targetScreen.y - playerScreen.y);
				float length = path.magnitude;
				if (length > 0.0f && Vector2.Dot(input, path / length) >= length)
				{
					return target;
				}
			}
			return null;
		}
	}
}
