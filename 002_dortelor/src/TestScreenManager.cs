/*
 * Stands in for IScreenManager without needing any scenes, screens or UI to be loaded. One Scenes
 * value answers every scene query: current, previous, next, type lookup and the active check. That
 * value is Store by default or is chosen through the constructor. Navigation and registration
 * methods do nothing, coroutine methods end on their first step, and screen and canvas lookups
 * return null. Both camera properties return Camera.main. Its events are declared but not raised
 * anywhere in the class, and callbacks passed into its methods are not invoked.
 */
using dortelor.tech;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestScreenManager : IScreenManager
{
    /// <summary>
    /// The single scene reported by PreviousScene, CurrentScreen, NextScene, GetScene and
    /// GetIsSceneActive; it is set only in the constructor, so it stays fixed for the instance's
    /// lifetime.
    /// </summary>
    private Scenes usedScene = Scenes.Store;

    /// <summary>
    /// Nothing in this class invokes these events, so subscribers receive no setup or scene
    /// notifications from it.
    /// </summary>
    public event System.Action OnSetupComplete;
    public event Action<Scenes> OnSceneChange;
    public event System.Action<Scenes> OnSceneInitialize;

    public TestScreenManager()
    {

    }

    /// <summary>
    /// Pins every scene query to the given value, so CurrentScreen and PreviousScene both return
    /// useScene from then on.
    /// </summary>
    public TestScreenManager(Scenes useScene)
    {
        usedScene = useScene;
    }

    public string GetUserNavigationString()
    {
        return string.Empty;
    }

    /// <summary>
    /// Reports success without changing any state, so callers that branch on the result act as if
    /// back navigation happened.
    /// </summary>
    public bool TransitionToPreviousScreen()
    {
        return true;
    }


    /// <summary>
    /// Returns null for any screen type, even though HasScreen&lt;T&gt; reports true; callers must
    /// cope with a null screen.
    /// </summary>
    public T GetScreen<T>() where T : UIScreen
    {
        return null;
    }

    public void GoToStore(StoreIAPTabType storeIAPTabType)
    {
    }

    /// <summary>
    /// setupCB is ignored here, so setup code passed in by callers never runs.
    /// </summary>
    public void ShowScreen<T>(string animTransitionIn = "Default_In", string animTransitionOut = "Default_Out", System.Action<T> setupCB = null, bool waitOnInitialize = true, bool ignoreTransitionCheck = false, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add) where T : UIScreen
    {
    }

    public void ShowScreen(Scenes scene, string animTransitionIn = "Default_In", string animTransitionOut = "Default_Out", System.Action<UIScreen> setupCB = null, bool waitOnInitialize = true, bool ignoreTransitionCheck = false, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add)
    {
    }

    public void HideOverlay<T>(string animTransitionOut = "Default_Out", System.Action onCompleteCB = null) where T : UIScreen
    {
    }

    public void GoBackToScreen(Scenes _previousScene)
    {
    }

    public void SetTopMenuButtonsState(UIOverlay_TopMenu.ButtonType buttonType, UIOverlay_TopMenu.ButtonState buttonState)
    {

    
    }

    /// <summary>
    /// No rewards are shown and cb is never called, so flows waiting on that callback do not
    /// continue.
    /// </summary>
    public void PresentGeneralRewards(List<SportsData.GeneralReward> rewards = null, bool ignoreTransitionCheck = false, Action<UIScreen> cb = null, bool noNextScreen = false)
    {
    }

    public Scenes PreviousScene
    {
        get { return usedScene; }
    }

    public Scenes CurrentScreen
    {
        get { return usedScene; }
    }

    /// <summary>
    /// Camera.main is the first enabled camera tagged MainCamera, or null if there is none, and
    /// OverlayCamera returns the same one.
    /// </summary>
    public Camera UICamera
    {
        get { return Camera.main; }
    }

    public Camera OverlayCamera
    {
        get { return Camera.main; }
    }

    public bool IsLoadingInProgress
    {
        get { return false; }
    }

    public UIScreen GetScreen(Scenes scene)
    {
        return null;
    }

    public void GoToCupMode()
    {
    }

    public void ToggleGlobalInput(bool p)
    {
    }

    /// <summary>
    /// Returns null rather than an empty collection, so iterating the result directly throws.
    /// </summary>
    public dortelor.tech.hhDictionary<Scenes, ScreenManager.ScreenInfo> GetScenes()
    {
        return null;
    }

    /// <summary>
    /// The type argument is ignored; every type maps to the stored scene.
    /// </summary>
    public Scenes GetScene(System.Type type)
    {
        return usedScene;
    }

    public bool GetIsSceneActive(Scenes scenes)
    {
        // True only for the stored scene; for example, a default instance returns true for
        // Scenes.Store and false for any other scene.
        return scenes == usedScene;
    }

    public void Set3dGUIVisible(bool p)
    {
    }

    public bool IsGlobalInputEnabled()
    {
        return true;
    }

    public bool IsInTransition
    {
        get { return false; }
    }

    public Canvas BootCanvas
    {
        get
        {
            return null;
        }
        // The assigned value is discarded, so the getter still returns null afterwards.
        set
        {
        }
    }

    public void ReparentGameObjectToTransitionHelperCanvas(GameObject gameObject, bool worldSpace = true)
    {
        
    }

    public bool IsOverlay(Scenes scene)
    {
        return false;
    }

    public void UnregisterCommonScreen(ICommonOverlayVisibility _commonOverlay)
    {
        
    }

    public void RegisterCommonScreen(ICommonOverlayVisibility _commonOverlay)
    {
        
    }

    public void RegisterForNotTracked(List<Scenes> _HideList)
    {
       
    }

    public Scenes NextScene
    {
        get
        {
            return usedScene;
        }
    }

    public IEnumerator Reboot()
    {
        // Ends on the first MoveNext, so a coroutine started from it completes without waiting a
        // frame.
        yield break;
    }

    public void GoToSelectedTournamentRewards(ITournamentManager tournamentManager, bool jumpToCurrentTier = true, UIScreen_TournamentRewardsList.TournamentRewardsType type = UIScreen_TournamentRewardsList.TournamentRewardsType.NORMAL)
    {
    }

    public void GoToSelectedTournament(ITournamentManager tournamentManager, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add)
    {
    }

    public void GoToTournamentMode(ITournamentManager tournamentManager, PreviousScreenBehaviour prevBehaviour = PreviousScreenBehaviour.Add)
    {
    }

    public void GoToPlayerInfo()
    {
    }

    /// <summary>
    /// cb is not invoked, so code that continues only from this callback never runs.
    /// </summary>
    public IEnumerator LoadSandbox(System.Action cb)
    {
        yield break;
    }

    public IEnumerator LoadMain(System.Action cb)
    {
        yield break;
    }

    public IEnumerator Load(System.Action cb, IList<LoadingSequenceData> scenesToLoad)
    {
        yield break;
    }

    public void GoHome(bool resetSelectedIndex = true, PreviousScreenBehaviour psBehaviour = PreviousScreenBehaviour.Reset)
    {
    }

    public void ShowBootScene(bool p)
    {
    }

    public string GetPreviousScreensString()
    {
        // Gives the enum name of the stored scene, for example "Store" for a default instance,
        // rather than a navigation history.
        return PreviousScene.ToString();
    }

    public void Init()
    {
    }

    public void GoToLeaderboard(ITournamentManager _TournamentManager)
    {
    }

    public void SetupComplete()
    {
    }

    public void ShowInitialScreen()
    {
    }

    public bool HasScreen<T>() where T : UIScreen
    {
        // Claims every screen type exists, so guard checks pass before GetScreen<T> returns null.
        return true;
    }

    public IEnumerator BindLoadedScreens(System.Action cb)
    {
        yield break;
    }

    public IEnumerator HideScreen(Scenes scene, string animTransitionOut = "Default_Out", System.Action onCompleteCB = null)
    {
        yield break;
    }

    public CanvasGroup CanvasRootGroup
    {
        get
        {
            return null;
        }
        set
        {
        }
    }

    public void BackButtonSelected()
    {
    }

    public void ClearHistory()
    {
    }

    public void PopPreviousScene()
    {
    }
}
