using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SportsData;
using dalnevex.soccer;

namespace Interactivity
{
	/// <summary>
	/// Base of the managers of the interactive mini-games played in a match. The manager of the
	/// match being played registers itself on Awake and leaves on OnDestroy.
	/// For each moment StartNewGame picks the game script of the moment, shows the two cards in
	/// the overlay and the card battle, then lets the game script play the moment. The game
	/// script asks the manager to decide the result when the player picks a target
	/// (TransformApi.TargetSelected rolls it in the game state, and the probability wheel lands on
	/// it) or to record a miss (TransformApi.MomentFailed); the first decision of a moment stands.
	/// When the game script is done the result goes to the moment's OnComplete.
	/// Initialize finds the pieces under the manager's object: "GameScripts/&lt;Moment&gt;" (one
	/// object per moment holding its GameScript), "SharedObjects/GenericActors/&lt;key&gt;" (the
	/// actors cutscenes drive, such as "Camera"), and the containers "TargetObjects",
	/// "TempObjects" and "TempNISObjects", made when missing.
	/// </summary>
	public abstract class InteractivityManager : MonoBehaviour
	{
		/// <summary>
		/// Moments of the current match that still play their interactive tutorial; null when the
		/// match has no tutorial. The match flow drops a moment once it was played.
		/// </summary>
		public static List<MatchFlowData.Moment> tutorialMoments;

		/// <summary>
		/// Plays every moment as a tutorial.
		/// </summary>
		public bool ForceTutorials;

		public EnvironmentSetter EnvironmentFX;

		/// <summary>
		/// Real seconds the probability wheel spins before it lands on the result.
		/// </summary>
		public float ProbabilityWheelSpinTime = 1.0f;

		public Dictionary<MatchFlowData.Moment, GameObject> mGameScriptObjects = new Dictionary<MatchFlowData.Moment, GameObject>();

		/// <summary>
		/// The pool of probability target discs the moments lay out.
		/// </summary>
		public List<GameObject> TargetInstances = new List<GameObject>();

		protected Transform targetObjects;
		protected Transform tempObjects;
		protected Transform tempNISObjects;
		protected NISPlayer cutscenePlayer;
		protected Dictionary<string, List<GameObject>> genericActorGOTable = new Dictionary<string, List<GameObject>>();
		protected InteractivityOverlay interactivityOverlay;
		protected bool m_bIsInteractivityPaused;

		private static InteractivityManager _current;

		private GameScript mActiveGameScript;
		private InteractivityInputData mInputData;
		private Coroutine mMomentRoutine;
		private bool mMomentResolved;
		private bool mResolvedResult;
		private List<KeyValuePair<Transform, Transform>> mLoanedModels = new List<KeyValuePair<Transform, Transform>>();

		/// <summary>
		/// True while a match's interactive part is up (its manager's object is active).
		/// </summary>
		public static bool IsInInteractivy()
		{
			return _current != null && _current.isActiveAndEnabled;
		}

		public static InteractivityManager Get()
		{
			return _current;
		}

		/// <summary>
		/// What cutscenes are given to reach back into the interactivity.
		/// </summary>
		protected InteractivityManager nisInteractivityAccess
		{
			get { return this; }
		}

		protected virtual void Awake()
		{
			_current = this;
		}

		protected virtual void OnDestroy()
		{
			if (_current == this)
				_current = null;
		}

		/// <summary>
		/// Can run again (each screen load calls it): the tables are built anew and target discs
		/// made before are dropped.
		/// </summary>
		public virtual void Initialize()
		{
			mGameScriptObjects.Clear();
			Transform scripts = transform.Find("GameScripts");
			if (scripts != null)
			{
				for (int i = 0; i < scripts.childCount; ++i)
				{
					Transform child = scripts.GetChild(i);
					MatchFlowData.Moment moment;
					if (Enum.TryParse(child.name, out moment))
					{
						mGameScriptObjects[moment] = child.gameObject;
					}
				}
			}

			targetObjects = FindOrMakeContainer("TargetObjects");
			tempObjects = FindOrMakeContainer("TempObjects");
			tempNISObjects = FindOrMakeContainer("TempNISObjects");

			foreach (GameObject target in TargetInstances)
			{
				Destroy(target);
			}
			TargetInstances.Clear();

			cutscenePlayer = GetComponent<NISPlayer>();
			if (cutscenePlayer == null)
			{
				cutscenePlayer = gameObject.AddComponent<NISPlayer>();
			}

			genericActorGOTable.Clear();
			Transform actors = transform.Find("SharedObjects/GenericActors");
			if (actors != null)
			{
				for (int i = 0; i < actors.childCount; ++i)
				{
					GameObject actor = actors.GetChild(i).gameObject;
					List<GameObject> list;
					if (!genericActorGOTable.TryGetValue(actor.name, out list))
					{
						list = new List<GameObject>();
						genericActorGOTable[actor.name] = list;
					}
					list.Add(actor);
				}
			}

			interactivityOverlay = FindObjectOfType<InteractivityOverlay>();
		}

		Transform FindOrMakeContainer(string containerName)
		{
			Transform container = transform.Find(containerName);
			if (container == null)
			{
				container = new GameObject(containerName).transform;
				container.SetParent(transform, false);
			}
			return container;
		}

		/// <summary>
		/// Interactivity that runs without the match flow (no match input, nothing written to the
		/// game state).
		/// </summary>
		public bool IsStandAloneInteractivity()
		{
			return !MatchFlowBehaviour.MatchFlowControlledInteractivity;
		}

		public GameScript GetActiveGameScript()
		{
			return mActiveGameScript;
		}

		/// <summary>
		/// Gets what a new match needs ready before it starts; the function returned tells how many
		/// loads are still pending.
		/// </summary>
		public virtual Func<int> PreloadNewMatch(MatchFlowBehaviour.MomentState[] MomentStates, List<PlayerData> PlayerTeam, List<PlayerData> OpponentTeam)
		{
			return NISPlayer.GetPendingAnimationLoading;
		}

		public virtual IEnumerator StartStadiumEntrancePresentation()
		{
			PreloadOtherNewMatchStuff();
			yield break;
		}

		/// <summary>
		/// Every moment's scene starts hidden, with no target up.
		/// </summary>
		protected void PreloadOtherNewMatchStuff()
		{
			foreach (GameObject scriptObject in mGameScriptObjects.Values)
			{
				scriptObject.SetActive(false);
			}
			HideAllTargets();
		}

		/// <summary>
		/// Picks the match's weather from the tuning's weighted weather settings and puts the
		/// environment in it; without settings the sky stays clear.
		/// </summary>
		public void SetupWeather()
		{
			string weather = "ClearSkies";
			WeatherSettingsReader settings = Util.Tuning.GeneralTuning.WeatherSettings;
			if (settings != null && settings.Settings.Count > 0)
			{
				int total = 0;
				foreach (WeatherSettingsReader.WeatherSetting setting in settings.Settings)
				{
					total += setting.Weighting;
				}
				int pick = UnityEngine.Random.Range(0, total);
				foreach (WeatherSettingsReader.WeatherSetting setting in settings.Settings)
				{
					if (pick < setting.Weighting)
					{
						weather = setting.Name;
						break;
					}
					pick -= setting.Weighting;
				}
			}
			EnvironmentFX.ApplyEnvironmentSettings(weather);
		}

		/// <summary>
		/// Starts the moment's mini-game. The first moment of a match reads which moments play the
		/// match's interactive tutorial.
		/// </summary>
		public void StartNewGame(InteractivityInputData inputData)
		{
			if (inputData.MomentIndex == 0)
			{
				tutorialMoments = ReadTutorialMoments(inputData.InteractiveTutorialKey);
			}

			mInputData = inputData;
			mMomentResolved = false;
			mResolvedResult = false;
			mActiveGameScript = mGameScriptObjects[inputData.Moment].GetComponent<GameScript>();
			mMomentRoutine = StartCoroutine(RunMoment(inputData, mActiveGameScript));
		}

		static List<MatchFlowData.Moment> ReadTutorialMoments(string tutorialKey)
		{
			MatchFlowTutorial tutorial = GameScript.FindMatchFlowTutorial(tutorialKey);
			if (tutorial == null || tutorial.MomentSettings == null)
			{
				return null;
			}
			return new List<MatchFlowData.Moment>(tutorial.MomentSettings.Keys);
		}

		IEnumerator RunMoment(InteractivityInputData inputData, GameScript script)
		{
			foreach (GameObject scriptObject in mGameScriptObjects.Values)
			{
				scriptObject.SetActive(scriptObject == script.gameObject);
			}
			script.Setup(this, inputData);

			bool tutorial = script.IsTutorial();
			MatchFlowTutorial.MomentTutorialSettings tutorialSettings = script.GetTutorialSettings();
			bool showBattle = !tutorial || tutorialSettings == null || tutorialSettings.ShowCardBattle;

			int playerDifference = script.GetCurrentPlayerDifference();
			CardBattleFlow.BattleParams.CardBattleResult battleResult = playerDifference > 0 ? CardBattleFlow.BattleParams.CardBattleResult.Win
				: (playerDifference < 0 ? CardBattleFlow.BattleParams.CardBattleResult.Lose : CardBattleFlow.BattleParams.CardBattleResult.Tie);

			if (interactivityOverlay != null)
			{
				if (tutorial)
				{
					interactivityOverlay.SetupGenericOverlay(inputData.Moment);
				}
				else
				{
					interactivityOverlay.SetupOverlay(inputData);
				}

				if (showBattle)
				{
					bool overtime = inputData.MomentIndex >= inputData.NumMoments;
					bool lastPlay = inputData.MomentIndex == inputData.NumMoments - 1;
					interactivityOverlay.BeginCardBattle(false, inputData.Moment, battleResult, overtime, lastPlay);
				}
				else
				{
					interactivityOverlay.HideCardsForEntireMoment();
				}
			}

			CardBattleFlow battle = showBattle ? FindObjectOfType<CardBattleFlow>() : null;
			if (battle != null)
			{
				bool battleOver = false;
				CardBattleFlow.BattleParams battleParams = new CardBattleFlow.BattleParams();
				battleParams.Moment = inputData.Moment;
				battleParams.MomentCamera = script.GetInteractivityCamera();
				battleParams.Result = battleResult;
				battleParams.ActiveGameScript = script;
				AddRelevantObject(battleParams, CardBattleFlow.BattleParams.RelevantGameObjectTypes.Ball, Ball.GetInstance());
				AddRelevantObject(battleParams, CardBattleFlow.BattleParams.RelevantGameObjectTypes.Target, TargetInstances.Count > 0 ? TargetInstances[0] : null);
				AddRelevantObject(battleParams, CardBattleFlow.BattleParams.RelevantGameObjectTypes.Pog, script.Pog);
				AddRelevantObject(battleParams, CardBattleFlow.BattleParams.RelevantGameObjectTypes.Hints, script.Hints);
				// The world pieces the battle's UI pieces fly onto must be showing.
				battleParams.TransitionStartCB = () =>
				{
					foreach (GameObject relevant in battleParams.RelevantGameObjects.Values)
					{
						relevant.SetActive(true);
					}
				};
				battleParams.CardBattleEndCB = () => { battleOver = true; };

				battle.StartBattle(battleParams);
				while (!battleOver)
				{
					yield return null;
				}
			}

			if (interactivityOverlay != null)
			{
				interactivityOverlay.CardBattleOver();
			}

			mMomentRoutine = null;
			script.Begin();
		}

		static void AddRelevantObject(CardBattleFlow.BattleParams battleParams, CardBattleFlow.BattleParams.RelevantGameObjectTypes type, GameObject relevant)
		{
			if (relevant != null)
			{
				battleParams.RelevantGameObjects[type] = relevant;
			}
		}

		/// <summary>
		/// Decides the moment's result for the target the player picked and shows the probability
		/// wheel landing on it; resultCB gets the result once the wheel stopped. Under the match
		/// flow the game state rolls it (TransformApi.TargetSelected), else the target's chance
		/// does. Once a moment has a result, later picks (tutorial practice) get the same one.
		/// </summary>
		public void RollForTarget(NetTrigger target, Action<bool> resultCB)
		{
			if (!mMomentResolved)
			{
				if (!IsStandAloneInteractivity() && GameStateManager.Initialized)
				{
					TransformApi.TargetSelectedParams selected = new TransformApi.TargetSelectedParams();
					selected.TargetType = target.TargetType;
					mResolvedResult = GameStateManager.Instance.DoTransformWithResult<bool, TransformApi.TargetSelectedParams>(TransformApi.TargetSelected, selected);
				}
				else
				{
					mResolvedResult = UnityEngine.Random.value * 100.0f < target.Probability;
				}
				mMomentResolved = true;
			}

			if (interactivityOverlay == null)
			{
				resultCB(mResolvedResult);
				return;
			}

			interactivityOverlay.UpdateProbability(target.Probability, target.TargetType, true);
			interactivityOverlay.BeginPredictedProbabilityPresentation(mResolvedResult, target.Probability / 100.0f, ProbabilityWheelSpinTime,
				(bool landed) => StartCoroutine(HoldWheelResult(landed, resultCB)));
		}

		/// <summary>
		/// The wheel rests on its result for the tuning's pause (real time) before play goes on.
		/// </summary>
		IEnumerator HoldWheelResult(bool result, Action<bool> resultCB)
		{
			float hold = Util.Tuning.GeneralTuning.TargetTuning.TargetSpinnerPauseOnResultTime;
			float start = Time.unscaledTime;
			while (Time.unscaledTime - start < hold)
			{
				yield return null;
			}
			resultCB(result);
		}

		/// <summary>
		/// The player picked no target in time: the moment failed (TransformApi.MomentFailed under
		/// the match flow). Does nothing once the moment has a result.
		/// </summary>
		public void ReportMomentMissed()
		{
			if (mMomentResolved)
			{
				return;
			}
			if (!IsStandAloneInteractivity() && GameStateManager.Initialized)
			{
				GameStateManager.Instance.DoTransform(TransformApi.MomentFailed);
			}
			mMomentResolved = true;
			mResolvedResult = false;
		}

		/// <summary>
		/// The game script is done; isComplete is false when it was ended early (quit).
		/// </summary>
		public void OnGameScriptFinished(bool isComplete)
		{
			ReportMomentMissed();
			OnInteractiveMomentFinished(mResolvedResult, isComplete);
		}

		/// <summary>
		/// Ends the moment: the overlay goes, lent models go back and the result goes to the
		/// moment's OnComplete.
		/// </summary>
		protected virtual void OnInteractiveMomentFinished(bool result, bool isComplete)
		{
			mActiveGameScript = null;
			if (interactivityOverlay != null)
			{
				interactivityOverlay.EndPresentation();
			}
			RestoreLoanedCharacterModels();

			InteractivityInputData inputData = mInputData;
			mInputData = null;
			if (inputData != null && inputData.OnComplete != null)
			{
				inputData.OnComplete(result);
			}
		}

		/// <summary>
		/// Ends the moment being played at once, as failed unless it already had a result.
		/// </summary>
		public void ForceEndActiveGame()
		{
			if (mActiveGameScript == null)
			{
				return;
			}
			if (mMomentRoutine != null)
			{
				StopCoroutine(mMomentRoutine);
				mMomentRoutine = null;
			}
			mActiveGameScript.ForceEnd();
		}

		/// <summary>
		/// After the last moment: no tutorial, targets and scenes hidden, actors and models given
		/// back, the overlay off.
		/// </summary>
		public void MatchFlowOverCleanup()
		{
			tutorialMoments = null;
			PreloadOtherNewMatchStuff();
			RestoreLoanedCharacterModels();
			if (cutscenePlayer != null)
			{
				cutscenePlayer.ResetNISObjects();
			}
			if (interactivityOverlay != null)
			{
				interactivityOverlay.DisableOverlay();
			}
		}

		void HideAllTargets()
		{
			foreach (GameObject target in TargetInstances)
			{
				target.GetComponent<NetTrigger>().SetTargetHiddenState(true);
			}
		}

		/// <summary>
		/// Lends a player's model, preloaded by the match flow ("MatchFlowPreloadedModels/Preload_"
		/// plus the player's template), to an actor: it is shown on the mount until the moment
		/// ends. Returns false when the model was not preloaded.
		/// </summary>
		public bool LoanCharacterModel(PlayerData player, Transform mount)
		{
			// The preloaded models wait inactive, which GameObject.Find would not see.
			GameObject preloaded = GameObject.Find("MatchFlowPreloadedModels");
			Transform modelTransform = preloaded != null ? preloaded.transform.Find("Preload_" + player.templateId) : null;
			if (modelTransform == null)
			{
				return false;
			}
			GameObject model = modelTransform.gameObject;
			mLoanedModels.Add(new KeyValuePair<Transform, Transform>(model.transform, model.transform.parent));
			model.transform.SetParent(mount, false);
			model.SetActive(true);
			return true;
		}

		protected void RestoreLoanedCharacterModels()
		{
			foreach (KeyValuePair<Transform, Transform> loan in mLoanedModels)
			{
				if (loan.Key != null)
				{
					loan.Key.SetParent(loan.Value, false);
					loan.Key.gameObject.SetActive(false);
				}
			}
			mLoanedModels.Clear();
		}
	}
}
