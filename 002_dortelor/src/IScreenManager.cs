/*
 * Declares the screen navigation service: loading scenes, showing and hiding screens and overlays,
 * keeping a back history, and raising events when setup completes, the scene changes or a scene
 * initializes. Loading and hiding return IEnumerator, so callers must step them, for example as
 * coroutines, and learn of completion through the Action callbacks. Showing takes a scene or a
 * UIScreen type, animation names, and a PreviousScreenBehaviour that sets how history changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IScreenManager
{
	event Action OnSetupComplete;
	event Action<Scenes> OnSceneChange;
	event Action<Scenes> OnSceneInitialize;

	Camera UICamera { get; }
	Camera OverlayCamera { get; }
	Scenes NextScene { get; }
	bool IsInTransition { get; }
	Scenes PreviousScene { get; }
	Scenes CurrentScreen { get; }
	bool IsLoadingInProgress { get; }
	CanvasGroup CanvasRootGroup { get; set; }
	Canvas BootCanvas { get; set; }

	IEnumerator Reboot();
	IEnumerator LoadMain(Action cb);
	IEnumerator LoadSandbox(Action cb);
	IEnumerator BindLoadedScreens(Action cb);
	/// <summary>
	/// Loads from a caller-supplied list of LoadingSequenceData; the other load methods take no
	/// list.
	/// </summary>
	IEnumerator Load(Action cb, IList<LoadingSequenceData> scenesToLoad);
	/// <summary>
	/// Must be stepped like the loaders; the out animation defaults to Default_Out and onCompleteCB
	/// to null.
	/// </summary>
	IEnumerator HideScreen(Scenes scene, string animTransitionOut = "Default_Out", Action onCompleteCB = null);
	T GetScreen<T>() where T : UIScreen;
	bool HasScreen<T>() where T : UIScreen;
	bool GetIsSceneActive(Scenes scenes);
	void PopPreviousScene();
	bool IsGlobalInputEnabled();
	bool IsOverlay(Scenes scene);
	bool TransitionToPreviousScreen();
	string GetUserNavigationString();
	string GetPreviousScreensString();
	UIScreen GetScreen(Scenes scene);
	Scenes GetScene(Type type);
	dortelor.tech.hhDictionary<Scenes, ScreenManager.ScreenInfo> GetScenes();
	void Init();
	void GoToStore(StoreIAPTabType storeIAPTabType);
	/// <summary>
	/// Picks the screen by type, and setupCB receives it typed as T; animations default to
	/// Default_In and Default_Out, and history handling defaults to Add.
	/// </summary>
	void ShowScreen<T>(string animTransitionIn = "Default_In", string animTransitionOut = "Default_Out", Action<T> setupCB = null, bool waitOnInitialize = true, bool ignoreTransitionCheck = false, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add) where T : UIScreen;
	/// <summary>
	/// Same as the generic form but keyed by Scenes, so setupCB gets the base UIScreen.
	/// </summary>
	void ShowScreen(Scenes scene, string animTransitionIn = "Default_In", string animTransitionOut = "Default_Out", Action<UIScreen> setupCB = null, bool waitOnInitialize = true, bool ignoreTransitionCheck = false, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add);
	void HideOverlay<T>(string animTransitionOut = "Default_Out", Action onCompleteCB = null) where T : UIScreen;
	void GoBackToScreen(Scenes _previousScene);
	void SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType buttonType, UIOverlay_TopMenu.ButtonState buttonState);
	void PresentGeneralRewards(List<SportsData.GeneralReward> rewards = null, bool ignoreTransitionCheck = false, Action<UIScreen> cb = null, bool noNextScreen = false);
	void GoToCupMode();
	void ToggleGlobalInput(bool p);
	void Set3dGUIVisible(bool p);
	void ReparentGameObjectToTransitionHelperCanvas(GameObject gameObject, bool worldSpace = true);
	void UnregisterCommonScreen(ICommonOverlayVisibility _commonOverlay);
	void RegisterCommonScreen(ICommonOverlayVisibility _commonOverlay);
	void RegisterForNotTracked(List<Scenes> _HideList);
	/// <summary>
	/// The rewards list type defaults to the zero value of its enum.
	/// </summary>
	void GoToSelectedTournamentRewards(ITournamentManager tournamentManager, bool jumpToCurrentTier = true, UIScreen_TournamentRewardsList.TournamentRewardsType type = default(UIScreen_TournamentRewardsList.TournamentRewardsType));
	void GoToSelectedTournament(ITournamentManager tournamentManager, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add);
	void GoToTournamentMode(ITournamentManager tournamentManager, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add);
	void GoToPlayerInfo();
	/// <summary>
	/// Unlike the other navigation calls, history handling defaults to Reset here, and
	/// resetSelectedIndex defaults to true.
	/// </summary>
	void GoHome(bool resetSelectedIndex = true, PreviousScreenBehaviour psBehaviour = PreviousScreenBehaviour.Reset);
	void ShowBootScene(bool p);
	void GoToLeaderboard(ITournamentManager _TournamentManager);
	void SetupComplete();
	void ShowInitialScreen();
	void BackButtonSelected();
	void ClearHistory();
}
