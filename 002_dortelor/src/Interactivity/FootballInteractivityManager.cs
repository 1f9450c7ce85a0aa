/// <summary>
/// Football implementation of the generic InteractivityManager abstract class.
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using dalnevex.soccer;

namespace Interactivity
{
	/// <summary>
	/// Manager for the football interactivity and the single instance behind Instance. Initialize
	/// must run after Awake and before the canvas, timer, player and pause calls, because it is
	/// where m_InteractivityCanvas, the player table and the back button listener are first
	/// assigned.
	/// </summary>
	public class FootballInteractivityManager : InteractivityManager 
	{
		[SerializeField] public GameObject DebugPrefab;
		[SerializeField] public GameObject HelmetPrefab;
		[SerializeField] public GameObject PogPrefab;
		[SerializeField] public GameObject TargetPrefab;
		[SerializeField] public bool enabledFootballHelmets;


		/// <summary>
		/// Assigned in Awake, so a second manager that wakes later replaces the first in Instance.
		/// </summary>
		static FootballInteractivityManager instance; // Singleton reference

		GameObject m_PlayersContainer; // For quick referencing of each player in sharedInteractivityObjects
		public static FootballInteractivityManager Instance { // Singleton access, with initialization check
			get 
			{ 
				// Debug.Assert only logs, so before Awake this getter still returns null to the
				// caller.
				Debug.Assert(instance != null);
				return instance; 
			}
		}
		InteractivityCanvas m_InteractivityCanvas;

		TimerUIScript m_GameTimerUI = null;

		BackButtonListener backButtonListener;

		bool bPauseAllowed;

		#region API
		public void SetInteractivityCanvasActive(bool active)
		{
			m_InteractivityCanvas.gameObject.SetActive(active);
		}


		public InteractivityCanvas GetInteractivityCanvas()
		{
			return m_InteractivityCanvas;
		}

		public TimerUIScript GameTimerUI {get {return m_GameTimerUI;}}

		/// <summary>
		/// Filled in Initialize with one entry per football_players_e value, keyed to the child of
		/// SharedObjects/Players with the same name.
		/// </summary>
		Dictionary<football_players_e,GameObject> m_FootballPlayers = new Dictionary<football_players_e,GameObject>();
		public GameObject GetFootballPlayer(football_players_e playerID)
		{
			// The Dictionary indexer throws KeyNotFoundException if Initialize has not filled the
			// table yet.
			return m_FootballPlayers[playerID];
		}
		#endregion

		protected override void Awake() 
		{
			// The instance is set before base.Awake, so Instance already returns this object while
			// the base class wakes.
			instance = this;
			base.Awake ();
		}


		// We've made our selection, start the interactivity
		public override void Initialize()
		{	
			// The hierarchy must hold SharedObjects/Players and
			// SharedObjects/InteractiveCanvas/Timer. Transform.Find returns null for a missing
			// child, and the following .gameObject or GetComponent then throws.
			GameObject shared = transform.Find("SharedObjects").gameObject;

			m_PlayersContainer = shared.transform.Find("Players").gameObject;

			//InteractivityCanvas
			m_InteractivityCanvas = shared.transform.Find("InteractiveCanvas").gameObject.GetComponent<InteractivityCanvas>();

			m_GameTimerUI = m_InteractivityCanvas.gameObject.transform.Find("Timer").GetComponent<TimerUIScript>();

			// Each enum name must match a Players child exactly. Dictionary.Add throws
			// ArgumentException on a duplicate key, so a second Initialize call on the same
			// manager fails here.
			foreach(football_players_e value in Enum.GetValues(typeof(football_players_e)))
			{
				string objectName = value.ToString();
				GameObject playerContainer = m_PlayersContainer.transform.Find(objectName).gameObject;
				m_FootballPlayers.Add(value, playerContainer);
			}

			// This runs after m_InteractivityCanvas is assigned, because SetPauseButtonVisible
			// dereferences it. The pause button starts hidden and not interactable until
			// SetPauseAllowed(true).
			SetPauseButtonVisible(false);

			backButtonListener = gameObject.AddComponent<BackButtonListener>();
			// The back button does not pause unconditionally. It goes through the same check as
			// the on-screen pause.
			backButtonListener.OnPressCallback += ToggleInteractivityPauseIfAble;
			backButtonListener.Register();

			base.Initialize();

			// The counter starts at 0 and stops before 3, so exactly three targets are spawned.
			// This happens after base.Initialize, which is where targetObjects and TargetInstances
			// come from.
			for (SportsData.TargetTypes targetType = 0; (int)targetType < 3; ++targetType)
			{
				// Spawn targets
				NetTrigger target = ((GameObject)Instantiate(TargetPrefab, Vector3.zero, Quaternion.identity))
					.GetComponent<NetTrigger>();
				// Targets start hidden and are parented under targetObjects.
				target.SetTargetHiddenState(true);
				target.gameObject.transform.parent = targetObjects;
				TargetInstances.Add(target.gameObject);
			}
		}

		protected override void OnInteractiveMomentFinished (bool result, bool isComplete)
		{
			base.OnInteractiveMomentFinished (result, isComplete);

			//Should always reset target visibility
			for(int i = 0; i < TargetInstances.Count; i++)
			{
				NetTrigger target = TargetInstances[i].GetComponent<NetTrigger>();
				target.SetTargetHiddenState(true);
			}
		}

		/// <summary>
		/// The allowed flag drives both the visibility and the interactability of the pause button.
		/// </summary>
		public void SetPauseAllowed(bool allowed)
		{
			bPauseAllowed = allowed;
			SetPauseButtonVisible(bPauseAllowed);
		}

		public bool IsPauseAllowed()
		{
			return bPauseAllowed;
		}

		/// <summary>
		/// Returns true only when it toggled. Unpausing is always accepted, while pausing needs the
		/// canvas pause button to be interactable.
		/// </summary>
		public bool ToggleInteractivityPauseIfAble()
		{
			//this won't actually happen until after PauseStarted is processed, hence the interactable check
			if(m_bIsInteractivityPaused || m_InteractivityCanvas.IsPauseButtonInteractable())
			{
				ToggleInteractivityPause();
				return true;
			}
			return false;
		}

		public void ToggleInteractivityPause()
		{	
			// For example, when already paused willPause is false, so PauseGame resumes.
			bool willPause = !m_bIsInteractivityPaused;
			PauseGame(willPause);
		}

		/// <summary>
		/// Applies a pause or resume to the canvas, the pause button, all audio, the time scale and
		/// m_bIsInteractivityPaused. On resume the button comes back only if bPauseAllowed is still
		/// true.
		/// </summary>
		void PauseGame( bool willPause )
		{
			m_InteractivityCanvas.SetPaused(willPause);


			if(willPause)
				SetPauseButtonVisible(false);
			else
			if(!willPause && bPauseAllowed)//resumes and still have perms, unpause
			{
				SetPauseButtonVisible(true);
			}

			if(willPause)
			{
				AudioController.PauseAll(0f);
				TimeKeeperScript.Instance.SetTimeScale(0f, 0f);
				m_bIsInteractivityPaused = true;
			}
			else
			{
				AudioController.UnpauseAll(0f);
				m_bIsInteractivityPaused = false;
				TimeKeeperScript.Instance.SetTimeScale(1f);
			}
		}

		/// <summary>
		/// Passing false forces a resume. Either way the button ends up hidden and not
		/// interactable, and passing true does not show it again; SetPauseAllowed does that.
		/// </summary>
		public void EnablePauseFunctionality(bool willEnable)
		{
			//If disabling pausing, unpause, else pause status remains
			if(!willEnable)
			{
				PauseGame(false);
			}
			SetPauseButtonVisible(false);
		}

		/// <summary>
		/// Visibility and interactability are always set together here.
		/// </summary>
		void SetPauseButtonVisible(bool visible)
		{
			m_InteractivityCanvas.SetPauseButtonVisible(visible);
			m_InteractivityCanvas.SetPauseButtonInteractable(visible);
		}
		void SetPauseButtonInteractable(bool interactable)
		{
			m_InteractivityCanvas.SetPauseButtonInteractable(interactable);
		}


		/// <summary>
		/// Unity sends this when the application is paused or resumed. The game pauses only while
		/// the pause button is visible and not already paused, and the game never auto-resumes when
		/// the app comes back.
		/// </summary>
		public void OnApplicationPause(bool didPause)
		{
			if(didPause){
				if(m_InteractivityCanvas.GetPauseButtonVisible() == true)
				{
					//Ignore this if we have already paused game despite several outstanding software pauses
					if(!m_bIsInteractivityPaused)
					{
						PauseGame(true);
					}
				}
			}
		}

		public void QuitOptionSelected()
		{
			m_InteractivityCanvas.ShowQuitOptions(true);
		}

		/// <summary>
		/// Does nothing in stand-alone interactivity. Otherwise it flags the user quit and ends the
		/// active game, then resumes so that the time scale and audio are restored.
		/// </summary>
		public void QuitConfirm()
		{
			if(!IsStandAloneInteractivity())
			{
				MatchFlowBehaviour.Instance.SetUserQuit(true);
				this.ForceEndActiveGame();
				PauseGame(false);
			}
		}

		public void QuitCancel()
		{
			m_InteractivityCanvas.ShowQuitOptions(false);
		}

		//Tutorial Actions

		public void TutorialContinue()
		{
			if(m_InteractivityCanvas.IsTutorialDialogActive())
			{
				m_InteractivityCanvas.HideInteractiveTutorialDialog();
			}
		}

		/// <summary>
		/// The tutorial event is repeated before the dialog is hidden, and only while the dialog is
		/// active.
		/// </summary>
		public void TutorialPractice()
		{
			if(m_InteractivityCanvas.IsTutorialDialogActive())
			{
				GetActiveGameScript().TutorialRepeatGameEvent();
				m_InteractivityCanvas.HideInteractiveTutorialDialog();
			}
		}

		/// <summary>
		/// Queues the StadiumIntro cutscene for preloading, then returns the base class's Func
		/// unchanged.
		/// </summary>
		public override Func<int> PreloadNewMatch(MatchFlowBehaviour.MomentState[] MomentStates, List<SportsData.PlayerData> PlayerTeam, List<SportsData.PlayerData> OpponentTeam)
		{
			cutscenePlayer.PreloadExplicitNIS("StadiumIntro");
			return base.PreloadNewMatch(MomentStates, PlayerTeam, OpponentTeam);
		}

		/// <summary>
		/// Uses Time.realtimeSinceStartup, so the fade advances even at time scale 0. With
		/// fromblack true it lerps FadeToBlack from toFrac to fromFrac (0 to 1 with the defaults);
		/// with fromblack false it lerps from 1 to 0. Mathf.Lerp clamps the factor, so the last
		/// frame writes the end value. A timeAllowed of 0 or less writes nothing.
		/// </summary>
		IEnumerator FadeToBlack(float timeAllowed, bool fromblack = false, float fromFrac =1.0f, float toFrac = 0.0f)
		{
			Debug.Log("FootballInteractivityManager: Fade" + ((fromblack)?"FromBlack":"ToBlack"),"FADE");
			BloomAndDOF NISDOFScript = genericActorGOTable["Camera"][0].transform.FindChildOnlyByName("Camera").GetComponent<BloomAndDOF>();

			float timeStart = Time.realtimeSinceStartup;
			float timeDiff = 0f;
			while(timeDiff < timeAllowed)
			{
				timeDiff = Time.realtimeSinceStartup-timeStart;
				float factor = timeDiff/timeAllowed;

				float fadeVal = Mathf.Lerp(fromblack?toFrac : fromFrac, fromblack? fromFrac:toFrac, factor);
				NISDOFScript.FadeToBlack = fadeVal;

				yield return null;
			}
		}

		/// <summary>
		/// The 1.2 s fade runs alongside the StadiumIntro cutscene. After the cutscene ends, it
		/// waits for that fade, runs a 0.5 s reverse fade, then waits for pending NIS animation
		/// loads before resetting NIS objects and restoring the loaned models.
		/// </summary>
		public override IEnumerator StartStadiumEntrancePresentation()
		{
			PreloadOtherNewMatchStuff();
			InteractivityManager.Get().EnvironmentFX.SetupSunshineController(null);
			interactivityOverlay.SetupOverlayCamera();

			m_InteractivityCanvas.ClearInteractiveTutorialDialog();

			//Kick off the fade to black
			Coroutine fadeRoutine = StartCoroutine(FadeToBlack(1.2f, true));
			NISPlayer.NISParameters sceneParams = new NISPlayer.NISParameters();
			sceneParams.nisKey = "StadiumIntro";
			sceneParams.actorGOTable = genericActorGOTable;
			sceneParams.externalInterface = nisInteractivityAccess;
			sceneParams.tempObjects = tempObjects.gameObject;
			sceneParams.tempObjectsNIS = tempNISObjects.gameObject;

			//Play NIS 
			cutscenePlayer.PlayNISExplicitly("StadiumIntro", sceneParams);
			// The camera setup is skipped if the cutscene did not start.
			if(cutscenePlayer.IsNISPlaying())
			{
				Camera nisCamera = genericActorGOTable["Camera"][0].transform.FindChildOnlyByName("Camera").GetComponent<Camera>();
				// If there is an environment cam, make all environment objects only visible through it.
				EnvironmentFX.SetupCamera(nisCamera); 
			}

			while(cutscenePlayer.IsNISPlaying())
			{
				//Do nothing
				yield return null;
			}
						
			//Fade back in
			yield return fadeRoutine;
			// The second fade starts only after the first finishes, so the two never write
			// FadeToBlack at the same time.
			yield return StartCoroutine(FadeToBlack(0.5f, false));

			// Wait for pending NIS animations to be done before resetting the temp objects.
			while(NISPlayer.GetPendingAnimationLoading() != 0)
			{
				yield return null;
			}

			cutscenePlayer.ResetNISObjects();
			
			RestoreLoanedCharacterModels();
			interactivityOverlay.CleanupOverlayCamera();
		}

		protected override void OnDestroy ()
		{
			// backButtonListener is only assigned in Initialize.
			backButtonListener.Unregister ();
			base.OnDestroy ();
		}
	}
	#region Util
	/// <summary>
	/// Shared football constants and random helpers.
	/// </summary>
	class FootballUtil
	{
		/// <summary>
		/// Seven names, indices 0 to 6.
		/// </summary>
		public static string[] PlayerRanks = new string[7] { "Bronze", "Silver", "Gold", "Platinum", "AllStar", "SuperStar", "Legend"};

		public const SportsData.ItemRank MaxPlayerRank = SportsData.ItemRank.RANK_GOLD;

		/// <summary>
		/// The hand paths are relative to the actor's root transform. GameActorScript.AttachBall
		/// falls back to sModelHandR.
		/// </summary>
		public static string sModelHandL = "SoccerPlayer_model_combined/skeleton/Lmount_JNT";
		public static string sModelHandR = "SoccerPlayer_model_combined/skeleton/Rmount_JNT";
		public static string sPrimaryColorChannel = "_RedChannel";
		public static string sSecondaryColorChannel = "_GreenChannel";

		public static float sFieldGoalCrossBarY = 3.33f;
		public static float sFieldGoalPostX = 3.5f;

		public static float sOpponentFieldEndzoneZ = 45.7f;
		public static float sPlayerFieldEndzoneZ = -45.2f;
		public static float sFieldMaxX = 24.383f;

		public static Vector3 sOpponentFieldEndzoneDirNormal = new Vector3(0f, 0f, 1f);
		public static Vector3 sPlayerFieldEndzoneDirNormal = new Vector3(0f, 0f, -1f);

		// 1 yard is 0.9144 meters
		public static float sYardsToMeters = 0.9144f;
		#region API
		/// <summary>
		/// The array needs at least three elements; extra elements are ignored and fewer throw
		/// IndexOutOfRangeException.
		/// </summary>
		public static Vector3 Vector3Tunable(float[] tunable)
		{
			return new Vector3(tunable[0], tunable[1], tunable[2]);
		}

		public static bool RandBool()
		{
			// Random.value lies in [0, 1], so exactly 0.5 gives false.
			return UnityEngine.Random.value > 0.5f;
		}

		public static float RandSign()
		{
			return FootballUtil.RandBool() ? 1.0f : -1.0f;
		}
		#endregion
	}
	#endregion Util
}
