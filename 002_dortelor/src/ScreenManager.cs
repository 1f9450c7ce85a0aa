using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using dortelor.tech;
using SportsData;
using UnityEngine;

/// <summary>
/// Navigation hub of the boot scene. Loads the game's scenes next to the boot scene, binds each
/// scene's root object "Root_" + scene name and the UIScreen on it, then shows one screen at a
/// time: the screen coming in is activated and set up, the screen going out plays its "out"
/// transition and is deactivated, then the screen coming in plays its "in" transition. Overlays (the top menu) are shown over
/// the current screen. Screens left for another are kept in a history that Back returns through.
/// </summary>
public class ScreenManager : MonoBehaviour, IScreenManager
{
	/// <summary>
	/// A loaded scene: its root object, its screen (if it has one) and whether it is shown.
	/// </summary>
	public class ScreenInfo
	{
		public Scenes scene;
		public GameObject root;
		public UIScreen screen;
		public bool isOverlay;
		public bool active;
	}

	private const string ROOT_PREFIX = "Root_";

	/// <summary>
	/// The scenes of the game proper, loaded by LoadMain.
	/// </summary>
	private static readonly Scenes[] MainScenes =
	{
		Scenes.TopMenu, Scenes.PlayMode, Scenes.Store, Scenes.Upgrade, Scenes.KnockOut, Scenes.GeneralRewards,
		Scenes.PreMatchFlow, Scenes.MatchFlowCardSelect, Scenes.SlotMachine, Scenes.MultiPurchase, Scenes.DailyChallenges,
		Scenes.TournamentRewardsList, Scenes.PlayerResults, Scenes.Splash,
	};

	private static readonly Scenes[] Overlays = { Scenes.TopMenu };

	/// <summary>
	/// Scenes of a match: after a match's rewards the game goes home, not back into the match.
	/// </summary>
	private static readonly Scenes[] MatchScenes = { Scenes.PreMatchFlow, Scenes.MatchFlow, Scenes.MatchFlowCardSelect };

	private static IScreenManager _instance;

	/// <summary>
	/// The navigation hub in use: the boot scene's ScreenManager, or another IScreenManager set
	/// in its place.
	/// </summary>
	public static IScreenManager Instance
	{
		get { return _instance; }
		set { _instance = value; }
	}

	public static bool Initialized
	{
		get { return _instance != null; }
	}

	public event Action OnSetupComplete;
	public event Action<Scenes> OnSceneChange;
	public event Action<Scenes> OnSceneInitialize;

	[SerializeField] private Camera uiCamera;
	[SerializeField] private Camera overlayCamera;
	[SerializeField] private Canvas bootCanvas;
	[SerializeField] private CanvasGroup canvasRootGroup;
	[SerializeField] private Canvas transitionHelperCanvas;
	[SerializeField] private GameObject gui3dRoot;

	private hhDictionary<Scenes, ScreenInfo> _scenes = new hhDictionary<Scenes, ScreenInfo>();
	private List<Scenes> _history = new List<Scenes>();
	private List<string> _navigation = new List<string>();
	private List<ICommonOverlayVisibility> _commonOverlays = new List<ICommonOverlayVisibility>();
	private Scenes _currentScreen = Scenes.None;
	private Scenes _nextScene = Scenes.None;
	private Scenes _previousScene = Scenes.None;
	private bool _inTransition;
	private bool _loading;
	private bool _globalInputEnabled = true;
	private bool _setupComplete;

	public Camera UICamera { get { return uiCamera; } }
	public Camera OverlayCamera { get { return overlayCamera; } }
	public Scenes NextScene { get { return _nextScene; } }
	public bool IsInTransition { get { return _inTransition; } }
	public Scenes PreviousScene { get { return _previousScene; } }
	public Scenes CurrentScreen { get { return _currentScreen; } }
	public bool IsLoadingInProgress { get { return _loading; } }

	public CanvasGroup CanvasRootGroup
	{
		get { return canvasRootGroup; }
		set { canvasRootGroup = value; }
	}

	public Canvas BootCanvas
	{
		get { return bootCanvas; }
		set { bootCanvas = value; }
	}

	void Awake()
	{
		_instance = this;
		Init();
	}

	void OnDestroy()
	{
		if (ReferenceEquals(_instance, this))
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Starts from the boot scene alone: no other scene bound, no history.
	/// </summary>
	public void Init()
	{
		_scenes.Clear();
		_history.Clear();
		_navigation.Clear();
		_currentScreen = Scenes.Boot;
		_previousScene = Scenes.None;
		_nextScene = Scenes.None;
		_inTransition = false;
		_loading = false;
		_setupComplete = false;
		BindScene(Scenes.Boot);
	}

	#region Loading
	/// <summary>
	/// Unloads every scene but the boot scene and starts again from it.
	/// </summary>
	public IEnumerator Reboot()
	{
		foreach (ScreenInfo info in new List<ScreenInfo>(_scenes.Values))
		{
			if (info.scene != Scenes.Boot && info.root != null)
			{
				Destroy(info.root);
			}
		}
		yield return null;

		Init();
		ShowBootScene(true);
	}

	public IEnumerator LoadMain(Action cb)
	{
		List<LoadingSequenceData> sequence = new List<LoadingSequenceData>();
		foreach (Scenes scene in MainScenes)
		{
			sequence.Add(new LoadingSequenceData(scene));
		}
		yield return StartCoroutine(Load(cb, sequence));
	}

	public IEnumerator LoadSandbox(Action cb)
	{
		List<LoadingSequenceData> sequence = new List<LoadingSequenceData>();
		sequence.Add(new LoadingSequenceData(Scenes.TopMenu));
		sequence.Add(new LoadingSequenceData(Scenes.Sandbox));
		yield return StartCoroutine(Load(cb, sequence));
	}

	/// <summary>
	/// Loads the scenes in order next to the loaded ones, skipping any already bound, then binds
	/// them.
	/// </summary>
	public IEnumerator Load(Action cb, IList<LoadingSequenceData> scenesToLoad)
	{
		_loading = true;
		foreach (LoadingSequenceData data in scenesToLoad)
		{
			if (!_scenes.ContainsKey(data.Scene))
			{
				yield return Application.LoadLevelAdditiveAsync(data.Scene.ToString());
			}
		}
		yield return StartCoroutine(BindLoadedScreens(cb));
	}

	/// <summary>
	/// Binds every loaded scene root not bound yet, initializes its screen and hides it; overlays
	/// stay shown. Raises ScreenLoadComplete once done.
	/// </summary>
	public IEnumerator BindLoadedScreens(Action cb)
	{
		_loading = true;
		foreach (Scenes scene in Enum.GetValues(typeof(Scenes)))
		{
			if (scene == Scenes.None || _scenes.ContainsKey(scene))
			{
				continue;
			}

			ScreenInfo info = BindScene(scene);
			if (info == null)
			{
				continue;
			}

			if (info.screen != null)
			{
				yield return StartCoroutine(info.screen.Initialize());
			}

			info.root.SetActive(info.isOverlay);
			info.active = info.isOverlay;

			if (OnSceneInitialize != null)
			{
				OnSceneInitialize(scene);
			}
		}

		_loading = false;
		EventManager.Raise(new ScreenLoadComplete());

		if (cb != null)
		{
			cb();
		}
	}

	private ScreenInfo BindScene(Scenes scene)
	{
		GameObject root = GameObject.Find(ROOT_PREFIX + scene.ToString());
		if (root == null)
		{
			return null;
		}

		ScreenInfo info = new ScreenInfo();
		info.scene = scene;
		info.root = root;
		info.screen = root.GetComponentInChildren<UIScreen>(true);
		info.isOverlay = IsOverlay(scene);
		info.active = root.activeSelf;
		if (info.screen != null)
		{
			info.screen.Scene = scene;
		}
		_scenes[scene] = info;
		return info;
	}
	#endregion

	#region Lookup
	public T GetScreen<T>() where T : UIScreen
	{
		return GetScreen(GetScene(typeof(T))) as T;
	}

	public bool HasScreen<T>() where T : UIScreen
	{
		return GetScreen<T>() != null;
	}

	public UIScreen GetScreen(Scenes scene)
	{
		ScreenInfo info;
		return _scenes.TryGetValue(scene, out info) ? info.screen : null;
	}

	/// <summary>
	/// The scene whose screen is of exactly the given type, else one whose screen derives from it;
	/// None when no such screen is loaded.
	/// </summary>
	public Scenes GetScene(Type type)
	{
		Scenes derived = Scenes.None;
		foreach (ScreenInfo info in _scenes.Values)
		{
			if (info.screen == null)
			{
				continue;
			}
			if (info.screen.GetType() == type)
			{
				return info.scene;
			}
			if (derived == Scenes.None && type.IsInstanceOfType(info.screen))
			{
				derived = info.scene;
			}
		}
		return derived;
	}

	public hhDictionary<Scenes, ScreenInfo> GetScenes()
	{
		return _scenes;
	}

	public bool GetIsSceneActive(Scenes scene)
	{
		ScreenInfo info;
		return _scenes.TryGetValue(scene, out info) && info.active;
	}

	public bool IsOverlay(Scenes scene)
	{
		return Array.IndexOf(Overlays, scene) >= 0;
	}
	#endregion

	#region Showing screens
	public void ShowScreen<T>(string animTransitionIn = "Default_In", string animTransitionOut = "Default_Out", Action<T> setupCB = null, bool waitOnInitialize = true, bool ignoreTransitionCheck = false, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add) where T : UIScreen
	{
		Scenes scene = GetScene(typeof(T));
		if (scene == Scenes.None)
		{
			Debug.LogError("ShowScreen: no screen of type " + typeof(T).Name + " is loaded", "ScreenManager");
			return;
		}

		Action<UIScreen> cb = null;
		if (setupCB != null)
		{
			cb = screen => setupCB((T)screen);
		}
		ShowScreen(scene, animTransitionIn, animTransitionOut, cb, waitOnInitialize, ignoreTransitionCheck, prevBehaviour);
	}

	/// <summary>
	/// setupCB sets the screen up; without one the screen is set up again with the model it kept.
	/// While another transition runs the request is dropped unless ignoreTransitionCheck is set.
	/// </summary>
	public void ShowScreen(Scenes scene, string animTransitionIn = "Default_In", string animTransitionOut = "Default_Out", Action<UIScreen> setupCB = null, bool waitOnInitialize = true, bool ignoreTransitionCheck = false, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add)
	{
		if (_inTransition && !ignoreTransitionCheck)
		{
			Debug.LogWarning("ShowScreen " + scene + " ignored: a transition is running", "ScreenManager");
			return;
		}

		ScreenInfo info;
		if (!_scenes.TryGetValue(scene, out info) || info.screen == null)
		{
			Debug.LogError("ShowScreen: scene " + scene + " is not loaded", "ScreenManager");
			return;
		}

		if (info.isOverlay)
		{
			StartCoroutine(ShowOverlay(info, animTransitionIn, setupCB, waitOnInitialize));
			return;
		}

		StartCoroutine(Transition(info, animTransitionIn, animTransitionOut, setupCB, waitOnInitialize, prevBehaviour));
	}

	private IEnumerator Transition(ScreenInfo next, string animTransitionIn, string animTransitionOut, Action<UIScreen> setupCB, bool waitOnInitialize, PreviousScreenBehaviour prevBehaviour)
	{
		_inTransition = true;
		_nextScene = next.scene;

		Scenes leaving = _currentScreen;
		ScreenInfo current;
		_scenes.TryGetValue(leaving, out current);

		switch (prevBehaviour)
		{
			case PreviousScreenBehaviour.Add:
				if (leaving != Scenes.None && leaving != Scenes.Boot && leaving != next.scene && !SceneTracker.DoNoTrack.Contains(leaving))
				{
					_history.Add(leaving);
				}
				break;
			case PreviousScreenBehaviour.Reset:
				_history.Clear();
				break;
		}

		next.root.SetActive(true);
		if (waitOnInitialize && !next.screen.IsInitialized)
		{
			yield return StartCoroutine(next.screen.Initialize());
		}

		if (setupCB != null)
		{
			setupCB(next.screen);
		}
		else
		{
			next.screen.Setup(next.screen.CachedModel, next.screen.CachedModel != null);
		}

		// The leaving screen goes out once the next one is set up (which may take over what it
		// shows, as a docked card); a scene without a screen (the boot scene) stays.
		bool leftScreen = current != null && current.screen != null && current.scene != next.scene;
		if (leftScreen && current.active)
		{
			yield return StartCoroutine(current.screen.TransitionOut(animTransitionOut));
			current.root.SetActive(false);
			current.active = false;
			EventManager.Raise(new ScreenEvent.TransitionOutComplete() { id = current.scene });
		}

		_previousScene = leaving;
		_currentScreen = next.scene;
		_navigation.Add(next.screen.GetDisplayName());

		next.active = true;
		UpdateCommonOverlays(next.scene);
		EventManager.Raise(new ScreenEvent.TransitionInStart() { id = next.scene });
		if (OnSceneChange != null)
		{
			OnSceneChange(next.scene);
		}

		if (leftScreen)
		{
			next.screen.OnPreviousScreenTransitionedOut();
		}
		yield return StartCoroutine(next.screen.TransitionIn(animTransitionIn));

		_nextScene = Scenes.None;
		_inTransition = false;
	}

	private IEnumerator ShowOverlay(ScreenInfo overlay, string animTransitionIn, Action<UIScreen> setupCB, bool waitOnInitialize)
	{
		overlay.root.SetActive(true);
		overlay.active = true;
		if (waitOnInitialize && !overlay.screen.IsInitialized)
		{
			yield return StartCoroutine(overlay.screen.Initialize());
		}
		if (setupCB != null)
		{
			setupCB(overlay.screen);
		}
		yield return StartCoroutine(overlay.screen.TransitionIn(animTransitionIn));
	}

	/// <summary>
	/// Plays the scene's "out" transition and deactivates it.
	/// </summary>
	public IEnumerator HideScreen(Scenes scene, string animTransitionOut = "Default_Out", Action onCompleteCB = null)
	{
		ScreenInfo info;
		if (_scenes.TryGetValue(scene, out info) && info.screen != null && info.active)
		{
			yield return StartCoroutine(info.screen.TransitionOut(animTransitionOut));
			info.root.SetActive(false);
			info.active = false;
			EventManager.Raise(new ScreenEvent.TransitionOutComplete() { id = scene });
		}

		if (onCompleteCB != null)
		{
			onCompleteCB();
		}
	}

	public void HideOverlay<T>(string animTransitionOut = "Default_Out", Action onCompleteCB = null) where T : UIScreen
	{
		StartCoroutine(HideScreen(GetScene(typeof(T)), animTransitionOut, onCompleteCB));
	}

	public void GoToStore(StoreIAPTabType storeIAPTabType)
	{
		Scenes from = _currentScreen;
		ShowScreen<UIScreen_Store>("Default_In", "Default_Out", store =>
		{
			UIScreen_Store.SetupParams setupParams = new UIScreen_Store.SetupParams(from);
			setupParams.TabType = storeIAPTabType;
			store.Setup(setupParams);
		});
	}

	public void GoToCupMode()
	{
		ShowScreen(Scenes.KnockOut);
	}

	/// <summary>
	/// The home screen, in the state it had. The home screen keeps no lineup selection, so
	/// resetSelectedIndex has nothing to reset.
	/// </summary>
	public void GoHome(bool resetSelectedIndex = true, PreviousScreenBehaviour psBehaviour = PreviousScreenBehaviour.Reset)
	{
		ShowScreen<UIScreen_Main>("Default_In", "Default_Out", main =>
			main.Setup(new UIScreen_Main.SetupParams(UIScreen_Main.MainScreenState.Count)), true, false, psBehaviour);
	}

	public void GoToPlayerInfo()
	{
		ShowScreen(Scenes.PlayerInfo);
	}

	public void GoToSelectedTournamentRewards(ITournamentManager tournamentManager, bool jumpToCurrentTier = true, UIScreen_TournamentRewardsList.TournamentRewardsType type = default(UIScreen_TournamentRewardsList.TournamentRewardsType))
	{
		Action show = () => ShowScreen<UIScreen_TournamentRewardsList>("Default_In", "Default_Out", screen =>
		{
			UIScreen_TournamentRewardsList.SetupParams setupParams = new UIScreen_TournamentRewardsList.SetupParams(tournamentManager);
			setupParams.JumpToCurrentTier = jumpToCurrentTier;
			setupParams.RewardsType = type;
			screen.Setup(setupParams);
		});

		// The player's tier comes from the player's place, which the server holds.
		Tournament tournament = tournamentManager.SelectedTournament as Tournament;
		if (jumpToCurrentTier && type == UIScreen_TournamentRewardsList.TournamentRewardsType.LeaderboadRewards && tournament != null)
		{
			StartCoroutine(tournament.UpdateRewardTier(show));
		}
		else
		{
			show();
		}
	}

	public void GoToSelectedTournament(ITournamentManager tournamentManager, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add)
	{
		ShowScreen(Scenes.Tournament, "Default_In", "Default_Out", screen => screen.Setup(tournamentManager), true, false, prevBehaviour);
	}

	public void GoToTournamentMode(ITournamentManager tournamentManager, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add)
	{
		ShowScreen(Scenes.TournamentMode, "Default_In", "Default_Out", screen => screen.Setup(tournamentManager), true, false, prevBehaviour);
	}

	public void GoToLeaderboard(ITournamentManager _TournamentManager)
	{
		ShowScreen(Scenes.Leaderboard, "Default_In", "Default_Out", screen => screen.Setup(_TournamentManager));
	}

	/// <summary>
	/// Adds the rewards (if any) to GeneralRewardManager and presents every reward waiting there:
	/// card packs on the pack opening screen, the rest on the general rewards screen; with
	/// nothing waiting nothing changes. Once all are presented the screen shown before comes back
	/// and cb sets it up, unless noNextScreen is set: then cb gets the last rewards screen and
	/// decides where to go.
	/// </summary>
	public void PresentGeneralRewards(List<GeneralReward> rewards = null, bool ignoreTransitionCheck = false, Action<UIScreen> cb = null, bool noNextScreen = false)
	{
		if (rewards != null)
		{
			foreach (GeneralReward reward in rewards)
			{
				GeneralRewardManager.Instance.Add(reward);
			}
		}

		PresentPendingRewards(_currentScreen, ignoreTransitionCheck, cb, noNextScreen);
	}

	private void PresentPendingRewards(Scenes returnTo, bool ignoreTransitionCheck, Action<UIScreen> cb, bool noNextScreen)
	{
		List<GeneralReward> pending = GeneralRewardManager.Instance.Rewards;
		if (pending.Count == 0)
		{
			return;
		}

		Action next = () =>
		{
			if (GeneralRewardManager.Instance.Rewards.Count > 0)
			{
				PresentPendingRewards(returnTo, true, cb, noNextScreen);
			}
			else if (noNextScreen)
			{
				if (cb != null)
				{
					cb(GetScreen(_currentScreen));
				}
			}
			else if (GetScreen(returnTo) != null && Array.IndexOf(MatchScenes, returnTo) < 0)
			{
				ShowScreen(returnTo, "Default_In", "Default_Out", cb, true, true, PreviousScreenBehaviour.NoAdd);
			}
			else
			{
				GoHome();
			}
		};

		if (pending.Exists(reward => reward.IsBulkCardReward()))
		{
			ShowScreen<UIScreen_MultiPurchase>("Default_In", "Default_Out", packScreen =>
			{
				UIScreen_MultiPurchase.SetupParams setupParams = new UIScreen_MultiPurchase.SetupParams();
				setupParams.NextScreen = next;
				packScreen.Setup(setupParams);
			}, true, ignoreTransitionCheck, PreviousScreenBehaviour.NoAdd);
		}
		else
		{
			ShowScreen<UIScreen_GeneralRewards>("Default_In", "Default_Out", rewardsScreen =>
			{
				UIScreen_GeneralRewards.SetupParams setupParams = new UIScreen_GeneralRewards.SetupParams();
				setupParams.Rewards = new List<GeneralReward>(pending);
				pending.Clear();
				setupParams.NextScreen = next;
				rewardsScreen.Setup(setupParams);
			}, true, ignoreTransitionCheck, PreviousScreenBehaviour.NoAdd);
		}
	}
	#endregion

	#region History
	/// <summary>
	/// Shows the last screen of the history; false when the history is empty.
	/// </summary>
	public bool TransitionToPreviousScreen()
	{
		if (_history.Count == 0)
		{
			return false;
		}

		Scenes previous = _history[_history.Count - 1];
		_history.RemoveAt(_history.Count - 1);
		ShowScreen(previous, "Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.NoAdd);
		return true;
	}

	/// <summary>
	/// Shows the scene, dropping the history back to its last visit.
	/// </summary>
	public void GoBackToScreen(Scenes _previousScene)
	{
		int index = _history.LastIndexOf(_previousScene);
		if (index >= 0)
		{
			_history.RemoveRange(index, _history.Count - index);
		}
		ShowScreen(_previousScene, "Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.NoAdd);
	}

	public void PopPreviousScene()
	{
		if (_history.Count > 0)
		{
			_history.RemoveAt(_history.Count - 1);
		}
		_previousScene = _history.Count > 0 ? _history[_history.Count - 1] : Scenes.None;
	}

	public void ClearHistory()
	{
		_history.Clear();
	}

	/// <summary>
	/// The device back button: an open dialog takes it first, else the current screen.
	/// </summary>
	public void BackButtonSelected()
	{
		if (!_globalInputEnabled || _inTransition)
		{
			return;
		}

		if (ModalDialogManager.Instance != null && ModalDialogManager.Instance.BackButtonSelected())
		{
			return;
		}

		UIScreen screen = GetScreen(_currentScreen);
		if (screen != null)
		{
			screen.BackButtonSelected();
		}
	}

	/// <summary>
	/// The screens the player went through, oldest first.
	/// </summary>
	public string GetUserNavigationString()
	{
		return string.Join(" > ", _navigation.ToArray());
	}

	public string GetPreviousScreensString()
	{
		StringBuilder sb = new StringBuilder();
		foreach (Scenes scene in _history)
		{
			sb.Append(scene.ToString()).Append(", ");
		}
		sb.Append(_currentScreen.ToString());
		return sb.ToString();
	}

	/// <summary>
	/// Scenes in the list are not kept in the history.
	/// </summary>
	public void RegisterForNotTracked(List<Scenes> _HideList)
	{
		foreach (Scenes scene in _HideList)
		{
			if (!SceneTracker.DoNoTrack.Contains(scene))
			{
				SceneTracker.DoNoTrack.Add(scene);
			}
		}
	}
	#endregion

	#region Overlays and input
	public void SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType buttonType, UIOverlay_TopMenu.ButtonState buttonState)
	{
		UIOverlay_TopMenu topMenu = GetScreen<UIOverlay_TopMenu>();
		if (topMenu != null)
		{
			topMenu.SetButtonsState(buttonType, buttonState);
		}
	}

	public void RegisterCommonScreen(ICommonOverlayVisibility _commonOverlay)
	{
		if (!_commonOverlays.Contains(_commonOverlay))
		{
			_commonOverlays.Add(_commonOverlay);
			_commonOverlay.SetVisible(_currentScreen);
		}
	}

	public void UnregisterCommonScreen(ICommonOverlayVisibility _commonOverlay)
	{
		_commonOverlays.Remove(_commonOverlay);
	}

	private void UpdateCommonOverlays(Scenes scene)
	{
		foreach (ICommonOverlayVisibility overlay in _commonOverlays.ToArray())
		{
			overlay.SetVisible(scene);
		}
	}

	/// <summary>
	/// Off blocks every touch on the screens (the root canvas group stops taking input).
	/// </summary>
	public void ToggleGlobalInput(bool p)
	{
		_globalInputEnabled = p;
		if (canvasRootGroup != null)
		{
			canvasRootGroup.blocksRaycasts = p;
			canvasRootGroup.interactable = p;
		}
	}

	public bool IsGlobalInputEnabled()
	{
		return _globalInputEnabled;
	}

	/// <summary>
	/// Shows or hides the 3D objects drawn behind the screens.
	/// </summary>
	public void Set3dGUIVisible(bool p)
	{
		if (gui3dRoot != null)
		{
			gui3dRoot.SetActive(p);
		}
	}

	/// <summary>
	/// Moves an object under the canvas that stays up during transitions, so it survives the
	/// screen it came from going out.
	/// </summary>
	public void ReparentGameObjectToTransitionHelperCanvas(GameObject gameObject, bool worldSpace = true)
	{
		Transform parent = transitionHelperCanvas != null ? transitionHelperCanvas.transform : transform;
		gameObject.transform.SetParent(parent, worldSpace);
	}

	public void ShowBootScene(bool p)
	{
		if (bootCanvas != null)
		{
			bootCanvas.gameObject.SetActive(p);
		}
	}
	#endregion

	#region Start-up
	/// <summary>
	/// Marks the game ready: the boot canvas goes and OnSetupComplete is raised once.
	/// </summary>
	public void SetupComplete()
	{
		if (_setupComplete)
		{
			return;
		}
		_setupComplete = true;
		ShowBootScene(false);
		if (OnSetupComplete != null)
		{
			OnSetupComplete();
		}
	}

	/// <summary>
	/// The first screen after loading: the top menu and the main screen, with a fresh history.
	/// </summary>
	public void ShowInitialScreen()
	{
		ScreenInfo topMenu;
		if (_scenes.TryGetValue(Scenes.TopMenu, out topMenu) && topMenu.screen != null)
		{
			ICommonOverlayVisibility common = topMenu.screen as ICommonOverlayVisibility;
			if (common != null)
			{
				RegisterCommonScreen(common);
			}
		}
		GoHome(true, PreviousScreenBehaviour.Reset);
	}
	#endregion
}
