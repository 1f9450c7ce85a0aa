using System;
using System.Collections;
using UnityEngine;
using SportsData;

namespace Interactivity
{
	/// <summary>
	/// The passing plays: the quarterback throws to the receiver while the targets hang at the
	/// receiver's catch point. In the Pass moment the user throws with a swipe (the target nearest
	/// the end of the swipe is the one picked; no swipe in time makes the quarterback throw a
	/// flub, a miss); in the other moments the user taps a target before time runs out. The ball
	/// reaches the receiver's hands when the moment went the receiving side's way (success on
	/// offense, failure on defense), else it sails past and the receiver falls.
	/// The throw leaves the hand on the quarterback's throw clip event ("launchMoment").
	/// </summary>
	public class PassReceivingGameScript : FootballGameScript
	{
		public QuarterbackScript Quarterback;
		public PassReceiverScript Receiver;

		/// <summary>
		/// The player picked (or failed to pick) a target.
		/// </summary>
		public event Action OnTapComplete;

		/// <summary>
		/// The targets are up in a tutorial moment. A listener (the catch tutorial) gets the callback
		/// that resumes the play, and the target scale; the play stays frozen until the callback
		/// runs.
		/// </summary>
		public event Action<Action, float> OnTargetVisible;

		GameObject mTarget;

		/// <summary>
		/// The user's team has the ball.
		/// </summary>
		public bool IsOffensiveGame
		{
			get { return MatchFlowData.GetIsOffensiveMoment(Moment); }
		}

		/// <summary>
		/// The first target of the latest round.
		/// </summary>
		public GameObject GetTarget()
		{
			return mTarget;
		}

		public override void Setup(InteractivityManager manager, dalnevex.soccer.InteractivityInputData inputData)
		{
			KeepStartPoses(Quarterback, Receiver);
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
			RestoreStartPoses();
			Quarterback.AttachBall(null);
		}

		protected override IEnumerator PlayRound()
		{
			FootballPassReceivingGameTunables tuning = Util.Tuning.FootballPassReceivingGame;
			FootballPassingGameTunables passing = Util.Tuning.FootballPassingGame;

			Quarterback.SetCamera(InteractivityCamera);
			Quarterback.Begin();
			Receiver.Begin();
			Receiver.Run(Receiver.transform.forward, tuning.PassReceiverSpeed);

			Vector3 catchPoint = Receiver.transform.position + FootballUtil.Vector3Tunable(tuning.BallLaunchTargetOffset);
			ShowTargets(catchPoint, Receiver.transform.right * tuning.BonusTargetsSideOffset, passing.TargetMomentScale);
			mTarget = mTargets.ShownTargets[0].gameObject;

			if (IsTutorial() && OnTargetVisible != null)
			{
				bool resumed = false;
				TimeKeeperScript.Instance.SetTimeScale(0.0f, 0.0f);
				OnTargetVisible(() => { resumed = true; }, passing.TargetMomentScale);
				while (!resumed)
				{
					yield return null;
				}
				TimeKeeperScript.Instance.SetTimeScale(1.0f, 0.0f);
			}

			FootballManager.SetPauseAllowed(true);
			NetTrigger chosen = null;
			if (Moment == MatchFlowData.Moment.Pass)
			{
				yield return StartCoroutine(WaitForThrowSwipe(Util.Tuning.GeneralTuning.SwipeTimeOutTime, catchPoint, (NetTrigger t) => { chosen = t; }));
			}
			else
			{
				yield return StartCoroutine(WaitForTargetTap(tuning.AttemptTimeOutTime, (NetTrigger t) => { chosen = t; }));
			}
			if (OnTapComplete != null)
			{
				OnTapComplete();
			}

			yield return StartCoroutine(ResolveTarget(chosen));
			HideTargets();

			bool caught = mResult == IsOffensiveGame;
			Vector3 aim = caught ? catchPoint : catchPoint + Receiver.transform.forward * tuning.TargetDistance;
			yield return StartCoroutine(Throw(aim, tuning.BallLaunchSpeed));

			if (caught)
			{
				Receiver.AttachBall(null);
			}
			else
			{
				Receiver.mAIState = PassReceiverScript.AIState.Fall;
			}
			yield return StartCoroutine(WaitGameTime(tuning.CatchCutsceneTimeAfterCatch));
		}

		/// <summary>
		/// The quarterback reads the swipe. The target nearest the end of a good swipe is the one
		/// picked; when no swipe comes in time the quarterback flubs the throw (no target).
		/// </summary>
		IEnumerator WaitForThrowSwipe(float timeout, Vector3 catchPoint, Action<NetTrigger> chosen)
		{
			bool swiped = false;
			bool goodInput = false;
			SwipeStartedEventHandler onSwipe = (bool good) => { swiped = true; goodInput = good; };
			Quarterback.SwipeStartedEvent += onSwipe;
			Quarterback.SetInputEnabled(true);

			float elapsed = 0.0f;
			while (!swiped && elapsed < timeout)
			{
				elapsed += Time.deltaTime;
				yield return null;
			}
			if (!swiped)
			{
				Vector3 direction = catchPoint - Quarterback.transform.position;
				direction.y = 0.0f;
				Quarterback.FlubLaunch(direction);
			}

			Quarterback.SetInputEnabled(false);
			Quarterback.SwipeStartedEvent -= onSwipe;
			chosen(goodInput ? NearestTarget(Util.GetInputPosition()) : null);
		}

		NetTrigger NearestTarget(Vector3 screenPos)
		{
			NetTrigger nearest = null;
			float best = float.MaxValue;
			foreach (NetTrigger target in mTargets.ShownTargets)
			{
				Vector3 targetScreen = InteractivityCamera.WorldToScreenPoint(target.transform.position);
				float distance = new Vector2(targetScreen.x - screenPos.x, targetScreen.y - screenPos.y).sqrMagnitude;
				if (distance < best)
				{
					best = distance;
					nearest = target;
				}
			}
			return nearest;
		}

		/// <summary>
		/// The quarterback winds up (a swipe has wound him up already) and throws at aim; the ball
		/// leaves the hand on the throw clip's "launchMoment" event, and the wait lasts until the
		/// flight is over.
		/// </summary>
		IEnumerator Throw(Vector3 aim, float speed)
		{
			bool launched = false;
			BallLaunchedEventHandler onLaunch = (Vector3 direction, float launchSpeed) => { launched = true; };
			Quarterback.BallLaunchedEvent += onLaunch;
			Quarterback.StopToThrow();
			float flightTime = Quarterback.PassTo(aim, speed);
			while (!launched)
			{
				yield return null;
			}
			Quarterback.BallLaunchedEvent -= onLaunch;
			yield return StartCoroutine(WaitGameTime(flightTime));
		}
	}
}
