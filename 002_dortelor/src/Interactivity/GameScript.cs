using System;
using System.Collections;
using UnityEngine;
using SportsData;
using dalnevex.soccer;

namespace Interactivity
{
	/// <summary>
	/// Base of the mini-game that plays one moment of a match. The interactivity manager hands it
	/// the moment (Setup), then starts it (Begin). A round is reset (in a tutorial moment OnReset
	/// tells the tutorials, which then hook the round's events), played (PlayRound: show targets, take the player's input, have the
	/// manager decide the result, play it out) and followed up (AfterRound); a tutorial may ask
	/// for the round again (TutorialRepeatGameEvent). When the last round is over the manager is
	/// told, and it hands the result to the match flow.
	/// </summary>
	public abstract class GameScript : MonoBehaviour
	{
		public event Action OnReset;

		[SerializeField]
		protected Camera InteractivityCamera;

		/// <summary>
		/// Where the models of the user's and the opponent's selected players stand for the moment.
		/// </summary>
		public Transform UserModelMount;
		public Transform OpponentModelMount;

		/// <summary>
		/// The difficulty rings on the field and the hints; the card battle flies its UI pieces onto
		/// them.
		/// </summary>
		public GameObject Pog;
		public GameObject Hints;

		protected InteractivityManager mManager;
		protected InteractivityInputData mInputData;
		/// <summary>
		/// The result the round played out.
		/// </summary>
		protected bool mResult;
		/// <summary>
		/// Counts rounds, so a late answer meant for an earlier round is dropped.
		/// </summary>
		protected int mRound;

		bool mRepeatRequested;

		public Camera GetInteractivityCamera()
		{
			return InteractivityCamera;
		}

		public MatchFlowData.Moment Moment
		{
			get { return mInputData != null ? mInputData.Moment : MatchFlowData.Moment.Invalid; }
		}

		public bool IsTutorial()
		{
			if (mManager != null && mManager.ForceTutorials)
			{
				return true;
			}
			return InteractivityManager.tutorialMoments != null && InteractivityManager.tutorialMoments.Contains(Moment);
		}

		/// <summary>
		/// The match flow tutorial of the given key in the tuning; null when there is none.
		/// </summary>
		public static MatchFlowTutorial FindMatchFlowTutorial(string tutorialKey)
		{
			if (string.IsNullOrEmpty(tutorialKey) || !GameStateManager.Initialized)
			{
				return null;
			}
			InteractivityTutorials tutorials = GameStateManager.Instance.tuning.interactivitytutorials;
			MatchFlowTutorial tutorial;
			if (tutorials == null || tutorials.MatchFlows == null || !tutorials.MatchFlows.TryGetValue(tutorialKey, out tutorial))
			{
				return null;
			}
			return tutorial;
		}

		/// <summary>
		/// This moment's settings in the match's tutorial; null when the moment has none.
		/// </summary>
		public MatchFlowTutorial.MomentTutorialSettings GetTutorialSettings()
		{
			MatchFlowTutorial tutorial = mInputData != null ? FindMatchFlowTutorial(mInputData.InteractiveTutorialKey) : null;
			MatchFlowTutorial.MomentTutorialSettings settings;
			if (tutorial == null || tutorial.MomentSettings == null || !tutorial.MomentSettings.TryGetValue(Moment, out settings))
			{
				return null;
			}
			return settings;
		}

		/// <summary>
		/// The user's skill total for the moment minus the opponent's.
		/// </summary>
		public int GetCurrentPlayerDifference()
		{
			return mInputData.PlayerSkill - mInputData.OpponentSkill;
		}

		public DifficultyLevel GetDifficultyLevel()
		{
			return MatchFlowUtil.GetDifficultyLevel(GetCurrentPlayerDifference(), DifficultyLevel.MEDIUM);
		}

		/// <summary>
		/// Text of a card battle text object: the tutorial's header or info in a tutorial moment
		/// ("TutorialHeader", "TutorialInfo"), the difficulty ("Difficulty"), else the moment's
		/// callout.
		/// </summary>
		public virtual string GetTextStringForCardBattleUIText(string uiTextName)
		{
			MatchFlowTutorial.MomentTutorialSettings settings = IsTutorial() ? GetTutorialSettings() : null;
			if (settings != null && uiTextName == "TutorialHeader")
			{
				return I2.Loc.LocalizationManager.GetTermTranslation(settings.TutorialHeader);
			}
			if (settings != null && uiTextName == "TutorialInfo")
			{
				return I2.Loc.LocalizationManager.GetTermTranslation(settings.TutorialInfo);
			}
			if (uiTextName == "Difficulty")
			{
				return MatchFlowUtil.GetDifficultyLevelLoc(GetDifficultyLevel());
			}
			return CardSelectMoment.GetMomentCalloutText(Moment, false);
		}

		/// <summary>
		/// Takes the moment: the difficulty rings show its difficulty and the selected players'
		/// models are lent to the mounts.
		/// </summary>
		public virtual void Setup(InteractivityManager manager, InteractivityInputData inputData)
		{
			mManager = manager;
			mInputData = inputData;

			if (Pog != null)
			{
				Pog.GetComponent<PogScript>().SetupPog(GetDifficultyLevel());
			}
			if (UserModelMount != null && inputData.SelectedPlayers.Count > 0)
			{
				manager.LoanCharacterModel(inputData.SelectedPlayers[0], UserModelMount);
			}
			if (OpponentModelMount != null && inputData.SelectedOpponents.Count > 0)
			{
				manager.LoanCharacterModel(inputData.SelectedOpponents[0], OpponentModelMount);
			}
		}

		public void Begin()
		{
			StartCoroutine(Run());
		}

		IEnumerator Run()
		{
			do
			{
				mRepeatRequested = false;
				ResetGame();
				yield return StartCoroutine(PlayRound());
				yield return StartCoroutine(AfterRound());
			}
			while (mRepeatRequested);

			mManager.OnGameScriptFinished(true);
		}

		protected void ResetGame()
		{
			mRound++;
			mResult = false;
			OnResetGame();
			if (IsTutorial() && OnReset != null)
			{
				OnReset();
			}
		}

		/// <summary>
		/// Puts the actors, ball and targets back for a new round.
		/// </summary>
		protected abstract void OnResetGame();

		protected abstract IEnumerator PlayRound();

		protected virtual IEnumerator AfterRound()
		{
			yield break;
		}

		/// <summary>
		/// The tutorial's practice: the round plays again once the current one is followed up.
		/// </summary>
		public void TutorialRepeatGameEvent()
		{
			mRepeatRequested = true;
		}

		/// <summary>
		/// Stops the game where it is; the manager ends the moment as not completed.
		/// </summary>
		public void ForceEnd()
		{
			StopAllCoroutines();
			mRound++;
			OnResetGame();
			mManager.OnGameScriptFinished(false);
		}

		/// <summary>
		/// Has the manager decide the result for the picked target (null: nothing picked, a miss)
		/// and waits for it.
		/// </summary>
		protected IEnumerator ResolveTarget(NetTrigger target)
		{
			if (target == null)
			{
				mManager.ReportMomentMissed();
				mResult = false;
				yield break;
			}

			int round = mRound;
			bool decided = false;
			mManager.RollForTarget(target, (bool result) =>
			{
				if (round == mRound)
				{
					mResult = result;
					decided = true;
				}
			});
			while (!decided)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Waits seconds of game time (frozen while the game is paused).
		/// </summary>
		protected IEnumerator WaitGameTime(float seconds)
		{
			float elapsed = 0.0f;
			while (elapsed < seconds)
			{
				elapsed += Time.deltaTime;
				yield return null;
			}
		}
	}
}
