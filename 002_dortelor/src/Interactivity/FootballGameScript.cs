using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SportsData;
using dalnevex.soccer;

namespace Interactivity
{
	/// <summary>
	/// Base of the football mini-games. The moment's probability targets are laid out from the
	/// manager's pool, one for each target type the user's card earns, each showing the card's
	/// chance of success on it. The game info on the interactivity canvas shows the moment, clock
	/// and score; pausing is allowed while the player acts. After a round the canvas presents the
	/// points the moment scored, and a tutorial moment shows its dialog (continue or practice).
	/// </summary>
	public abstract class FootballGameScript : GameScript
	{
		protected ProbabilityTargetManager mTargets;

		Transform[] mStartActors;
		Vector3[] mStartPositions;
		Quaternion[] mStartRotations;

		protected FootballInteractivityManager FootballManager
		{
			get { return (FootballInteractivityManager)mManager; }
		}

		protected InteractivityCanvas Canvas
		{
			get { return FootballManager.GetInteractivityCanvas(); }
		}

		/// <summary>
		/// Chance of success in percent the player's card gets on a target of the type, for the
		/// skill difference of the moment (InteractivityUtils.GetTargetProbability with the
		/// interactivity tuning).
		/// </summary>
		public static float GetTargetProbability(TargetTypes targetType, PlayerData player, int playerDifference)
		{
			ITuningData tuning = GameStateManager.Instance.tuning;
			InteractivityTunables tunables = tuning.interactivitytunables.Tunables;
			return InteractivityUtils.GetTargetProbability(tunables, targetType, playerDifference, player.rank, InteractivityUtils.GetCardProperties(tuning, player), null);
		}

		/// <summary>
		/// The targets up in this round.
		/// </summary>
		public List<GameObject> GetTargets()
		{
			List<GameObject> targets = new List<GameObject>();
			foreach (NetTrigger target in mTargets.ShownTargets)
			{
				targets.Add(target.gameObject);
			}
			return targets;
		}

		public override void Setup(InteractivityManager manager, InteractivityInputData inputData)
		{
			base.Setup(manager, inputData);
			mTargets = new ProbabilityTargetManager(manager.TargetInstances);

			InteractivityCanvas canvas = Canvas;
			canvas.ClearAnimations();
			canvas.ClearOverlay();
			canvas.UpdateScore(inputData.playerScore, inputData.opponentScore, inputData.Moment, 0, 0);
			canvas.ShowGameInfo(inputData.Moment, inputData.MomentTimeSeconds, inputData.MomentIndex, inputData.NumMoments, inputData.NumOvertimeMoments);
		}

		/// <summary>
		/// Shows the targets for the user's selected card around center, one 'across' apart.
		/// </summary>
		protected void ShowTargets(Vector3 center, Vector3 across, float momentScale)
		{
			mTargets.ShowTargets(mInputData.SelectedPlayers[0], GetCurrentPlayerDifference(), momentScale, center, across);
		}

		protected void HideTargets()
		{
			mTargets.HideTargets();
		}

		/// <summary>
		/// Waits up to timeout seconds of game time for a tap on a target, counting down on the
		/// canvas timer; the target tapped, or null, goes to chosen. Taps while the game is paused
		/// do not count.
		/// </summary>
		protected IEnumerator WaitForTargetTap(float timeout, System.Action<NetTrigger> chosen)
		{
			float elapsed = 0.0f;
			while (elapsed < timeout)
			{
				FootballManager.GameTimerUI.SetTimeLeft(timeout - elapsed);
				if (Time.timeScale > 0.0f && Util.GetInputDown())
				{
					NetTrigger target = mTargets.GetTargetAt(Util.GetInputPosition(), InteractivityCamera);
					if (target != null)
					{
						chosen(target);
						yield break;
					}
				}
				elapsed += Time.deltaTime;
				yield return null;
			}
			chosen(null);
		}

		/// <summary>
		/// Keeps where the actors stand (and face) at the first setup; RestoreStartPoses puts them back.
		/// </summary>
		protected void KeepStartPoses(params Component[] actors)
		{
			if (mStartActors != null)
			{
				return;
			}
			mStartActors = new Transform[actors.Length];
			mStartPositions = new Vector3[actors.Length];
			mStartRotations = new Quaternion[actors.Length];
			for (int i = 0; i < actors.Length; ++i)
			{
				mStartActors[i] = actors[i].transform;
				mStartPositions[i] = mStartActors[i].position;
				mStartRotations[i] = mStartActors[i].rotation;
			}
		}

		protected void RestoreStartPoses()
		{
			for (int i = 0; i < mStartActors.Length; ++i)
			{
				mStartActors[i].position = mStartPositions[i];
				mStartActors[i].rotation = mStartRotations[i];
			}
		}

		/// <summary>
		/// The moment's points for the result, as the match flow will score them; 0 without tuning.
		/// </summary>
		protected int GetMomentScore()
		{
			return GameStateManager.Initialized ? MatchFlowBehaviour.GetMatchFlowData().GetScore(Moment, mResult) : 0;
		}

		/// <summary>
		/// Points for the user show as the user's touchdown, points against as the opponent's.
		/// </summary>
		protected virtual void PresentScore(int score)
		{
			if (score != 0)
			{
				Canvas.RunTouchdownEvent(Moment, score > 0);
			}
		}

		protected override IEnumerator AfterRound()
		{
			FootballManager.SetPauseAllowed(false);
			PresentScore(GetMomentScore());

			if (!IsTutorial())
			{
				yield break;
			}

			MatchFlowTutorial.MomentTutorialSettings settings = GetTutorialSettings();
			string praise = string.Empty;
			string instructions = string.Empty;
			string continueText = string.Empty;
			bool allowPractice = false;
			if (settings != null)
			{
				praise = mResult ? settings.PraiseText : settings.FailPraiseText;
				instructions = settings.TutorialInfo;
				continueText = mResult ? settings.EndingText : settings.FailEndingText;
				allowPractice = settings.AllowRedos;
			}

			InteractivityCanvas canvas = Canvas;
			canvas.ClearInteractiveTutorialDialog();
			canvas.ShowInteractiveTutorialDialog(praise, instructions, continueText, allowPractice);
			while (!canvas.InteractiveTutorialShouldContinue())
			{
				yield return null;
			}
		}
	}
}
