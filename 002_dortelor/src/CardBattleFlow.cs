/*
 * Runs a card battle sequence for one match moment. It triggers an Animator with the moment and
 * the result, shows the UI pieces (target, pog, ball, hints), and runs coroutines that move and
 * scale those pieces onto matching objects seen by the moment's world camera. OnScreenLoadComplete
 * must run first to fill the animator and camera references, and StartBattle must come before any
 * transition. StartBattle saves the UI camera's culling mask and subscribes the battle's end
 * callback. EndBattle restores that mask, stops the tracked target coroutine, resets the UI pieces
 * and fires and then unsubscribes the callback. Audio helpers pick event ids from comma-separated
 * lists, by the result or by whether the moment is offensive or defensive.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using TMPro;
using Interactivity;
using dalnevex.soccer;

public partial class CardBattleFlow : MonoBehaviour
{
    /// <summary>
    /// Set on the card battle Animator by StartBattle and cleared again by EndBattle, so a pending
    /// start cannot fire after the reset trigger.
    /// </summary>
    private const string kStartBattleTriggerName = "StartBattle";

    /// <summary>
    /// Triggers for each stat's own Animator. ResetCard clears the remove and combine triggers
    /// before it sets the reset trigger.
    /// </summary>
    private const string kRemoveStatTriggerName  = "RemoveStats";
    private const string kUseStatTriggerName     = "CombineStats";
    private const string kResetStatTriggerName   = "ResetStats";

    public const string kResetBattleTriggerName  = "ResetBattle";

    /// <summary>
    /// Used as integer Animator parameters, not triggers. StartBattle writes the Moment and Result
    /// enum values into them with SetInteger.
    /// </summary>
    private const string kMomentTriggerName 		= "Moment";
    private const string kResultTriggerName 		= "Result";

    /// <summary>
    /// The name of this layer builds the culling mask that limits the card battle camera to UI
    /// objects during the UI-to-world transitions.
    /// </summary>
    public const int kUILayer = 23;
    
    // Ball Constants
    private const string kBallBeginStateName = "Begin";
    private const string kBallJoinTriggerName = "Join";
    private const string kBallDropTriggerName = "Drop";
    private const string kBallSelectedTriggerName = "Selected";

    /// <summary>
    /// Everything one battle needs, handed to StartBattle, which replaces BattleParameters with it
    /// as a whole.
    /// </summary>
    public class BattleParams
    {
        public enum CardBattleResult
        {
            Win,
            Lose,
            Tie,
        }

        /// <summary>
        /// Count comes last and serves as the number of real piece types.
        /// </summary>
        public enum RelevantGameObjectTypes
        {
            Ball,
            Pog,
            Target,
            Hints,
            Count,
        }

        /// <summary>
        /// Maps each UI piece type to the world object it should land on. ShowHints and the
        /// transition starters read it with the indexer, so a missing entry throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<RelevantGameObjectTypes, GameObject> RelevantGameObjects;
        
        /// <summary>
        /// StartBattle adds this to BattleEnd_CB and EndBattle removes it after invoking, so it
        /// fires once for each matched StartBattle/EndBattle pair.
        /// </summary>
        public Action CardBattleEndCB;
        // Action called just before starting transition w/ card to world
        public Action TransitionStartCB;

        public SportsData.MatchFlowData.Moment Moment;
        /// <summary>
        /// Projects world object positions to screen points in the transition coroutines; the UI
        /// camera then turns those points back into rays.
        /// </summary>
        public Camera MomentCamera;
        
        /// <summary>
        /// Cast to int as Win 0, Lose 1, Tie 2, both for the Animator Result parameter and for the
        /// sound index in PlayAudioFromResult_WLD.
        /// </summary>
        public CardBattleResult Result;

        public GameScript ActiveGameScript;

        public SportsData.BallSpeed SelectedBallSpeed;

        public BattleParams()
        {
            RelevantGameObjects = new Dictionary<RelevantGameObjectTypes, GameObject>();
            CardBattleEndCB = null;
            TransitionStartCB = null;
            Moment = (SportsData.MatchFlowData.Moment)(-1);  // Set invalid default
            MomentCamera = null;
            Result = CardBattleResult.Win;
            ActiveGameScript = null; // set invalid script
            // Count is not one of the Blue, Yellow or Red keys stored in ballAnimators, so it
            // stands for no speed chosen.
            SelectedBallSpeed = SportsData.BallSpeed.Count;
        }
    }

    public CardProxyBase PlayerCard;
	public CardProxyBase OpponentCard;

	public TextMeshProUGUI ResultText;
    public TextMeshProUGUI DiffText;
    public GameObject Hints;
    public GameObject Ball; //assign the ball
    public GameObject Target; //assign the target
    public GameObject Pog; //assign the pog
    public GameObject BlackInPanel;
    /// <summary>
    /// Its Canvas is passed to the ball transition, and its sizeDelta times localScale gives the
    /// world height used to drop the ball.
    /// </summary>
    public RectTransform  canvasRect;

	// End battle callback to notify CardbattleManager
	public Action BattleStart_CB;
	/// <summary>
	/// Multicast. StartBattle adds the battle's CardBattleEndCB, and EndBattle invokes all
	/// subscribers and then removes that one.
	/// </summary>
	public Action BattleEnd_CB;
	
	// For Debug purposes
	public bool Debug_EndBattle = false;
	

    // Private data.
    private Animator        CardBattleAnimator;
    /// <summary>
    /// Found by the scene path "Root_Boot/Camera". Its culling mask is narrowed to the UI layer by
    /// the transitions and restored by EndBattle.
    /// </summary>
    private Camera          CardBattleCamera;
    
    private BattleParams    BattleParameters;

    /// <summary>
    /// Written in StartBattle before any transition narrows the mask. If EndBattle runs with no
    /// StartBattle before it, the default 0 is restored.
    /// </summary>
    private int originalCullingMask;
    
    // Ball Stuff
    public Animator blueBallAnimator;
    public Animator redBallAnimator;
    public Animator yellowBallAnimator;
    public Animator whiteBallAnimator;  //may not be used anymore
    /// <summary>
    /// Only Blue, Yellow and Red get entries in OnScreenLoadComplete.
    /// </summary>
    private Dictionary<SportsData.BallSpeed, Animator> ballAnimators;
    
    /// <summary>
    /// Only the two target transitions store their coroutine here, so that EndBattle can stop it
    /// before it resets Target. The pog and ball coroutines are not tracked.
    /// </summary>
    private Coroutine targetToWorldRoutine = null;
    

    /// <summary>
    /// The subscription made here is removed in OnDestroy, so no load event reaches a destroyed
    /// component.
    /// </summary>
    private void Awake()
    {
		EventManager.AddListener<ScreenLoadComplete>(OnScreenLoadComplete);
    }
    private void OnDestroy()
    {
        EventManager.RemoveListener<ScreenLoadComplete>(OnScreenLoadComplete);
    }

    // Grab the relevant references now that we are done loading
    void OnScreenLoadComplete(ScreenLoadComplete e, object target)
    {
        // StartBattle, EndBattle and the transitions use these references without null checks, so
        // this handler must have run before any of them.
        CardBattleAnimator = GetComponent<Animator>();
        // GameObject.Find returns null when the path is missing, and the GetComponent call then
        // throws a NullReferenceException.
        CardBattleCamera = GameObject.Find("Root_Boot/Camera").GetComponent<Camera>();
        
        // Ball Stuff
        ballAnimators = new Dictionary<SportsData.BallSpeed, Animator>();
        ballAnimators[SportsData.BallSpeed.Blue] = blueBallAnimator;
        ballAnimators[SportsData.BallSpeed.Yellow] = yellowBallAnimator;
        ballAnimators[SportsData.BallSpeed.Red] = redBallAnimator;
    }

    void Update()
    {
        if (Debug_EndBattle)
        {
            EndBattle();
            Debug_EndBattle = false;
        }
    }
    

    /// <summary>
    /// Child names that ResetCard looks up under the docked card view, one stat for each entry.
    /// </summary>
    public static readonly string[] kStatNames = new string[]
    {
        "StatA",
    };
    
    /// <summary>
    /// Only Moment is set; every other field keeps its constructor default. This is enough for the
    /// audio helpers, which read only Moment and Result, but StartBattle needs ActiveGameScript, so
    /// it must be given a filled BattleParams.
    /// </summary>
    public void InitialCardBattleParamInit(SportsData.MatchFlowData.Moment m)
    {
        BattleParameters = new BattleParams();
        
        BattleParameters.Moment = m;
    }


    public void SetupInteractivityLinks(InteractivityManager interactivityManager)
    {
        for(int i=0; i<7; ++i)
        {
            var momentObj = interactivityManager.mGameScriptObjects[(SportsData.MatchFlowData.Moment)i];
            var gs = momentObj.GetComponent<GameScript>();

            // nothing to do, gameScriptObj associations now set up in Interactivity Manager
        }
    }
    
    /**
	 * Kicks off the animation as well as initialize some of the variables needed by the card battle pieces.
	 */
	public void StartBattle(BattleParams battleParams)
	{
		if(BattleStart_CB != null)
		{
			BattleStart_CB();	
		}
		
		// A second StartBattle without an EndBattle between them adds the callback twice, and
		// EndBattle's single removal then leaves one copy subscribed.
		BattleEnd_CB += battleParams.CardBattleEndCB;

		BattleParameters = battleParams;
		
		// The moment and result integers are written in the same call as the trigger, so both are
		// in place when the Animator next evaluates the trigger.
		CardBattleAnimator.SetTrigger(kStartBattleTriggerName);
		CardBattleAnimator.SetInteger(kMomentTriggerName, (int)battleParams.Moment);
		CardBattleAnimator.SetInteger(kResultTriggerName, (int)battleParams.Result);
        // The text and color show the script's difficulty level, not Result. With the constructor
        // default of a null ActiveGameScript this line throws.
        ResultText.text = MatchFlowUtil.GetDifficultyLevelLoc(battleParams.ActiveGameScript.GetDifficultyLevel());
        ResultText.color = GetResultColor();

		originalCullingMask = CardBattleCamera.cullingMask;

        // Each UI piece is optional; any piece left unassigned is skipped here and in ResetObject.
        if(Target != null)
        {
            Target.SetActive(true);
        }

        if(Pog != null)
        {
            Pog.SetActive(true);
        }

        if(Ball != null)
        {
            Ball.SetActive(true);
        }

        if(Hints != null)
        {
            Hints.SetActive(true);
        }
        
        // For tutorial scripts EndBattle runs inside this call. It resets the pieces just shown
        // and fires BattleEnd_CB, including this battle's callback, before StartBattle returns.
        if (BattleParameters.ActiveGameScript.IsTutorial())
        {
            EndBattle();
        }
	}
	
	public void PlayerCardRemoveUnusedStats()
	{
	}
	
	public void OpponentCardRemoveUnusedStats()
	{
	}
	
	public void PlayerCardRemoveUsedStats()
	{
	}
	
	public void OpponentCardRemoveUsedStats()
	{
	}

	// sounds only
	
	public void PlayAudio(string eventId)
	{
        AudioController.Play(eventId);
    }

	/// <summary>
	/// The list is read in Win,Lose,Tie order. For example "w, l, t" with Result Lose gives index 1
	/// and plays "l" after Trim. A list shorter than the index plays nothing.
	/// </summary>
	public void PlayAudioFromResult_WLD(string sounds)
	{
		var soundsArray = sounds.Split(',');
		var resultIndex = (int)BattleParameters.Result;

		if (resultIndex < soundsArray.Length)
		{
			AudioController.Play(soundsArray[resultIndex].Trim());
		}
	}

	public void PlayAudioOffenseDefense(string csvEventIds)
	{
		var soundsArray = csvEventIds.Split(',');

		// The first entry is for offensive moments and the second for defensive ones. Offense is
		// checked first, and a moment that is neither plays nothing. For example "atk,def" in a
		// defensive moment plays "def".
		if (SportsData.MatchFlowData.GetIsOffensiveMoment(BattleParameters.Moment) && soundsArray.Length > 0)
			AudioController.Play(soundsArray[0].Trim());
		else if (SportsData.MatchFlowData.GetIsDefensiveMoment(BattleParameters.Moment) && soundsArray.Length > 1)
			AudioController.Play(soundsArray[1].Trim());
	}

	public void PlayAudioOffensive(string eventId)
	{
		// The id is trimmed like the list entries above, so stray spaces in the event string do
		// not matter.
		if (SportsData.MatchFlowData.GetIsOffensiveMoment(BattleParameters.Moment)) AudioController.Play(eventId.Trim());
	}

	public void PlayAudioDefensive(string eventId)
	{
		if (SportsData.MatchFlowData.GetIsDefensiveMoment(BattleParameters.Moment)) AudioController.Play(eventId.Trim());
	}
	
	// Animation Helpers
	
	private void RemoveStats(ICardProxy card, bool player, bool usedStats)
	{

	}
	
	private void RemoveStat(GameObject stat)
	{
		// A stat without an Animator component throws here; UsedStat behaves the same way.
		Animator statAnimator = stat.GetComponent<Animator>();
		statAnimator.SetTrigger(kRemoveStatTriggerName);
	}

	private void UsedStat(GameObject stat)
	{
		Animator statAnimator = stat.GetComponent<Animator>();
		statAnimator.SetTrigger(kUseStatTriggerName);
	}


	public Color GetResultColor()
    {
        // Uses the same difficulty key as the result text in StartBattle, so the text and its
        // color always match.
        return MatchFlowUtil.DIFFICULTY_TO_COLOR[BattleParameters.ActiveGameScript.GetDifficultyLevel()];
    }

    ///Target
    /// 
    /// 
    private GameObject GetTargetUsedRing()
    {
        // Looks for a "Ring0" child under Target and then a second "Ring0" under that one. The
        // result is null if Target is unassigned or the outer ring is missing, and a warning is
        // logged only in the second case.
        GameObject retVal = null;
        if(Target != null)
        {
            var ringTransform = Target.transform.FindChildOnlyByName("Ring0");
            if(ringTransform != null)
            {
                retVal = ringTransform.FindChildOnlyByName("Ring0").gameObject;
            }
            else
            {
                Debug.LogWarning("Cannot find ring target in moment: " + BattleParameters.Moment.ToString(), gameObject);
            }
        }

        return retVal;
    }

    // Reveal the Target (first half of animation)
    public void StartTargetBlendIn()
    {
    }


    // Second half of the target transition (color blend the target)
    public void StartTargetColorBlendStage1()
    {
    }

    public void StartTargetColorBlendStage2()
    {
    }

    IEnumerator TargetColorBlend(GameObject obj, Color startColor, Color endColor, float timeAllowed)
    {
        // Real time is used, so the blend ignores Time.timeScale. On the last frame factor can
        // exceed 1, and Color.Lerp clamps it, so the final color is endColor. A timeAllowed of 0
        // skips the loop.
        float timeStart = Time.realtimeSinceStartup;
        float timeDiff = 0.0f;
        if(obj != null)
        {
            while(timeDiff < timeAllowed)
            {
                timeDiff = Time.realtimeSinceStartup - timeStart;
                float factor = timeDiff / timeAllowed;

                var newColor = Color.Lerp(startColor, endColor, factor);
                // doesn't work for shared materials
                obj.renderer.material.SetColor("_TintColor", newColor);
                
                yield return null;
            }
        }
    }

    public void SetupBlackOverlay()
    {
        if(BlackInPanel == null)
        {
            return;
        }
        var backInPanelImage = BlackInPanel.GetComponent<Image>();
        // Any moment after the first starts with an opaque black panel for FadeInFromBlack to
        // clear, while the first moment starts with a transparent panel.
        if(MatchFlowBehaviour.Instance.GetCurrentMomentIndex() != 0)
        {
            backInPanelImage.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        }
        else
        {
            backInPanelImage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
    }

    public void StartFadeInFromBlack(float fadeInTime)
    {
        // SetupBlackOverlay runs first so the panel is opaque before the coroutine's first frame.
        // For moment index 0 the panel stays transparent and no fade is started.
        SetupBlackOverlay();
        // Don't need to do fade in when the battle starts the first time. Too easy to get out of sync
        if(MatchFlowBehaviour.Instance.GetCurrentMomentIndex() != 0)
        {
            StartCoroutine(FadeInFromBlack(fadeInTime));
        }
    }

    IEnumerator FadeInFromBlack(float fadeInTime)
    {
        if(BlackInPanel != null)
        {
            var image = BlackInPanel.GetComponent<Image>();
            float timeProgress = 0.0f;
            while(timeProgress < fadeInTime)
            {
                // Scaled deltaTime is used here, unlike the other coroutines in this class, so a
                // Time.timeScale of 0 stalls the fade. For example, with fadeInTime 0.5 the alpha
                // is 0.5 after 0.25 s. Mathf.Lerp clamps the overshoot, so the last frame sets
                // alpha 0.
                timeProgress += Time.deltaTime;
                float factor = timeProgress / fadeInTime;

                var black = Color.black;
                black.a = 1.0f;
                // Traverse from 1.0 (fully opaque) to fully transparent 0.0f
                black.a = Mathf.Lerp(1.0f, 0.0f, factor);
                image.color = black;

                yield return null;
            }
        }    
    }

    /// <summary>
    /// Walks the hierarchy depth first and passes the same validBounds and fullBounds by ref to
    /// EncapsulateObjectBounds for the object and for every descendant, inactive children included,
    /// so one pair builds up over the whole tree.
    /// </summary>
    void GetObjectFullBounds(GameObject obj, ref bool validBounds, ref Bounds fullBounds)
    {
        EncapsulateObjectBounds(obj, ref validBounds, ref fullBounds);
        for(int i=0; i<obj.transform.childCount; ++i)
        {
            var childObj =  obj.transform.GetChild(i).gameObject;
            GetObjectFullBounds(childObj, ref validBounds, ref fullBounds);
        }
    }

    public void SetTextFromGameScript(string uiTextName)
    {
        // The same name both picks the script's text and finds the child to write it to. If no
        // child has that name, nothing is changed.
        string text = BattleParameters.ActiveGameScript.GetTextStringForCardBattleUIText(uiTextName);
        var textTransform = transform.FindChildOnlyByName(uiTextName);
        if(textTransform != null)
        {
            var textMesh = textTransform.GetComponent<TextMeshProUGUI>();
            textMesh.SetText(text, 0.0f); // 0.0f - force it now!
        }
    }

	public void StartTransitionUIToWorld_TargetOnBall()
    {
        // Invoked without a null check, as in the pog, target and ball starters, so
        // TransitionStartCB must be set before these run.
        BattleParameters.TransitionStartCB();

        var relevantTarget = BattleParameters.RelevantGameObjects[BattleParams.RelevantGameObjectTypes.Target];
        var relevantBall   = BattleParameters.RelevantGameObjects[BattleParams.RelevantGameObjectTypes.Ball];
        // The world target is moved onto the world ball and turned to face the moment camera
        // before its screen position is measured, so the UI target flies to the ball's spot.
        relevantTarget.transform.position = relevantBall.transform.position; // force ball and target to nearly zero position when attacking
        relevantTarget.transform.LookAt(BattleParameters.MomentCamera.transform.position); // fight sun glare against gray'ish discs

        // If we have any gameobject keep moving Target to world space
        targetToWorldRoutine = StartCoroutine(TransitionUIToWorld_Target(Target, relevantTarget.GetComponent<NetTrigger>().gameObject, true));
    }

    public void StartTransitionUIToWorld_Pog()
    {
        BattleParameters.TransitionStartCB();
        
        var relevantObject = BattleParameters.RelevantGameObjects[BattleParams.RelevantGameObjectTypes.Pog];

        // Still move pog toward Pog object in worlds
        StartCoroutine(TransitionUIToWorld_FlatFloorPoly(Pog, relevantObject));
    }

    public void StartTransitionUIToWorld_Target()
    {
        BattleParameters.TransitionStartCB();
        
        var relevantTarget = BattleParameters.RelevantGameObjects[BattleParams.RelevantGameObjectTypes.Target];
        
        // Just above Ball, matching ball position in XZ plane
        targetToWorldRoutine = StartCoroutine(TransitionUIToWorld_Target(Target, relevantTarget.GetComponent<NetTrigger>().gameObject, true));
    }

    public void StartTransitionUIToWorld_Nothing()
    {
        Camera cameraShowRingItems = CardBattleCamera;
        // Only narrows the camera, with no callback and no coroutine. Depth-only clearing keeps
        // what earlier cameras drew and puts the UI layer on top.
        cameraShowRingItems.cullingMask = LayerMask.GetMask(new string[]{LayerMask.LayerToName(kUILayer)});
        cameraShowRingItems.clearFlags = CameraClearFlags.Depth;
    }

    public void StartTransitionUIToWorld_Hints()
    {
    }

    public void TransitionBallsToLowerScreen(float timeAllowed)
    {
        StartCoroutine(_TransitionBallsToLowerScreen(timeAllowed));
    }

    public IEnumerator _TransitionBallsToLowerScreen(float timeAllowed)
    {
        float timeDiff = 0.0f;
        float timeStart = Time.realtimeSinceStartup;
        
        // Only y changes. x and z are reread each frame, so other movement of the ball during the
        // drop is kept.
        var startPos = Ball.transform.position.y;

        // Canvas size in world units. For example, sizeDelta.y 1080 at scale 0.01 gives 10.8, so
        // the ball drops 2.7.
        Vector2 uiSize = new Vector2(canvasRect.sizeDelta.x * canvasRect.localScale.x, canvasRect.sizeDelta.y * canvasRect.localScale.y);
        var endPos = startPos - uiSize.y * 0.25f; // moves 1/4 screen
        
        while(timeDiff < timeAllowed)
        {
            timeDiff = Time.realtimeSinceStartup - timeStart;
            float factor = timeDiff / timeAllowed;
            factor = Mathf.Clamp(factor, 0.0f, 1.0f);
            Ball.transform.position = new Vector3(Ball.transform.position.x,  Mathf.Lerp(startPos, endPos, factor), Ball.transform.position.z);
            yield return null;
        }
    }

    public void StartTransitionUIToWorld_Ball()
    {
        BattleParameters.TransitionStartCB();
        
        GameObject relevantObject = BattleParameters.RelevantGameObjects[BattleParams.RelevantGameObjectTypes.Ball];
        // Hack, camera gets destroyed by other stuff
        Camera momentCamera = BattleParameters.MomentCamera;
        Canvas canvas = canvasRect.gameObject.GetComponent<Canvas>();
        Camera cameraShowRingItems = CardBattleCamera;
        // The work is handed to UIToWorldUtility with X_ONLY scaling, rather than to this class's
        // own ball coroutine.
        cameraShowRingItems.cullingMask = LayerMask.GetMask(new string[]{LayerMask.LayerToName(kUILayer)});
        cameraShowRingItems.clearFlags = CameraClearFlags.Depth;

        StartCoroutine(UIToWorldUtility.TransitionUIToWorldObject(Ball, relevantObject, canvas, momentCamera, UIToWorldUtility.ScaleMethod.X_ONLY));
    }


    // Sets the given ui object's position and scale to be the fully scaled to cover front facing surface area
    // for flat polygon in a 3d scene (polygon is facing straight up)
    public IEnumerator TransitionUIToWorld_FlatFloorPoly(GameObject uiObject, GameObject worldObject)
    {
        // Every transition here lasts one second of real time.
        float timeStart = Time.realtimeSinceStartup;
        float timeAllowed = 1.0f;
        float timeDiff = 0.0f;

        //
        Camera worldCamera = BattleParameters.MomentCamera;

        // Hack, camera gets destroyed by other stuff
        Camera uiCamera = CardBattleCamera;
        uiCamera.cullingMask = LayerMask.GetMask(new string[]{LayerMask.LayerToName(kUILayer)});
        uiCamera.clearFlags = CameraClearFlags.Depth;
        //

        var worldObjectTransform = worldObject.transform;
        var worldObjectPos = worldObjectTransform.position;
        // The pivot and the top corner of the combined bounds are both projected to screen. Their
        // x and y differences serve as half width and half height, measured from the pivot rather
        // than from the bounds center.
        var worldObjectScreenPos = worldCamera.WorldToScreenPoint(worldObjectPos);

         Bounds worldObjectBounds = new Bounds();
         bool validBounds = false;
         GetObjectFullBounds(worldObjectTransform.gameObject, ref validBounds, ref worldObjectBounds);
         Debug_DrawBounds(worldObjectBounds, Color.red, 5.0f, false);
         Vector3 worldObjectTopCornerScreenPos = worldCamera.WorldToScreenPoint(worldObjectBounds.max);
         Debug.DrawLine(worldObjectPos, worldObjectBounds.max, Color.green, 5.0f, false);

         float halfHeightOfWorldObjectScreen = Mathf.Abs((worldObjectTopCornerScreenPos - worldObjectScreenPos).y);
         float halfWidthOfWorldObjectScreen = Mathf.Abs((worldObjectTopCornerScreenPos - worldObjectScreenPos).x);

        // Assume it's a poly at the same height as ui stuff
        Bounds uiObjectBounds = new Bounds();
        validBounds = false;
        GetObjectFullBounds(uiObject, ref validBounds, ref uiObjectBounds);
        // The UI half size is found the same way, by offsetting from the UI pivot along the UI
        // camera's right and up by the bounds extents and projecting the result.
        float xExtents = uiObjectBounds.extents.x;
        float yExtents = uiObjectBounds.extents.y;
        Vector3 uiWorldPosition = uiObject.transform.position;
        Debug_DrawBounds(uiObjectBounds, Color.blue, 5.0f, false);

        var uiObjectScreenPos = uiCamera.WorldToScreenPoint(uiWorldPosition);
        Vector3 uiObjectEdgePos = uiWorldPosition + uiCamera.transform.right * xExtents + uiCamera.transform.up * yExtents;
        var uiObjectEdgeScreenPos = uiCamera.WorldToScreenPoint(uiObjectEdgePos);
        Debug.DrawLine(uiWorldPosition, uiObjectEdgePos, Color.green, 5.0f, false);

        float halfHeightOfuiObjectScreen = Mathf.Abs((uiObjectEdgeScreenPos - uiObjectScreenPos).y);
        float halfWidthOfuiObjectScreen = Mathf.Abs((uiObjectEdgeScreenPos - uiObjectScreenPos).x);
        
        // Each ratio becomes an absolute localScale, so the screen size matches only when the UI
        // object was measured at scale 1. For example, a world half width of 200 px over a UI half
        // width of 50 px gives x 4; z stays 1.
        Vector3 startScale = uiObject.transform.localScale;
        // each end scale component is the ratio of the relavent dimension
        Vector3 endScale = new Vector3(halfWidthOfWorldObjectScreen / halfWidthOfuiObjectScreen, halfHeightOfWorldObjectScreen / halfHeightOfuiObjectScreen, 1);

        //
        Ray worldObjectPosRayToUISpace = uiCamera.ScreenPointToRay(worldObjectScreenPos);
        // where does this ray intersect the w-plane of the ball position
        float zTarget = uiWorldPosition.z;
         float zDistPos = worldObjectPosRayToUISpace.origin.z - zTarget;
         float tPos = Mathf.Abs(zDistPos / worldObjectPosRayToUISpace.direction.z);

        Vector3 startPos = uiWorldPosition;
        
        // Project directly behind the object into ui space. Start and end need to be aligned
        Vector3 endPos = worldObjectPosRayToUISpace.GetPoint(tPos);

        // The world object stays hidden while the UI copy flies over its spot, and is shown again
        // once the copy arrives.
        worldObject.SetActive(false);   // get out of the way... lame hack, sorry. 
        while(timeDiff < timeAllowed)
        {
            timeDiff = Time.realtimeSinceStartup - timeStart;
            float factor = timeDiff / timeAllowed;
            factor = Mathf.Clamp(factor, 0.0f, 1.0f);

            uiObject.transform.position = Vector3.Lerp(startPos, endPos, factor);
            uiObject.transform.localScale = Vector3.Lerp(startScale, endScale, factor);
            yield return null;
        }

        // Once the UI copy arrives, it is hidden and reset to the identity local transform, so the
        // next battle starts it from its layout position.
        worldObject.SetActive(true);   // reattach
        uiObject.SetActive(false);
        ResetObject(uiObject);
    }

    // After block in move toward black
    public IEnumerator TransitionUIToWorld_Target(GameObject uiObject, GameObject worldObject, bool noRotate = false)
    {
        float timeStart = Time.realtimeSinceStartup;
        float timeAllowed = 1.0f;
        float timeDiff = 0.0f;

        Camera worldCamera = BattleParameters.MomentCamera;

        // Hack, camera gets destroyed by other stuff
        Camera uiCamera = CardBattleCamera;
        uiCamera.cullingMask = LayerMask.GetMask(new string[]{LayerMask.LayerToName(kUILayer)});
        uiCamera.clearFlags = CameraClearFlags.Depth;

        var worldObjectTransform = worldObject.transform;
        var worldObjectPos = worldObjectTransform.position;
        var worldObjectScreenPos = worldCamera.WorldToScreenPoint(worldObjectPos);

        {
            float swdth = Screen.width;
            float shght = Screen.height;
        
            // If the world pivot projects off screen, the coroutine ends at once. The camera mask
            // is already narrowed, but nothing is hidden or moved.
            if(worldObjectScreenPos.x < 0.0f || worldObjectScreenPos.y < 0.0f || worldObjectScreenPos.x > swdth || worldObjectScreenPos.y > shght)
            {
                yield break;
            }
        }

        
        Bounds worldObjectBounds = new Bounds();
        bool validBounds = false;
        GetObjectFullBounds(worldObjectTransform.gameObject, ref validBounds, ref worldObjectBounds);
        Debug_DrawBounds(worldObjectBounds, Color.red, 5.0f, false);
        
        // Only height is measured, and one ratio scales both x and y uniformly.
        Vector3 worldObjectEdgePos = worldObjectPos + worldCamera.transform.up * (worldObjectBounds.extents.y);
        Vector3 worldObjectEdgeScreenPos = worldCamera.WorldToScreenPoint(worldObjectEdgePos);
        float halfHeightOfWorldObjectScreen = Mathf.Abs((worldObjectEdgeScreenPos - worldObjectScreenPos).y);

        // Assume it's a poly at the same height as ui stuff
        Bounds uiObjectBounds = new Bounds();
        validBounds = false;
        GetObjectFullBounds(uiObject, ref validBounds, ref uiObjectBounds);
        float yExtents = uiObjectBounds.extents.y;
        Vector3 uiWorldPosition = uiObject.transform.position;
        Debug_DrawBounds(uiObjectBounds, Color.blue, 5.0f, false);

        var uiObjectScreenPos = uiCamera.WorldToScreenPoint(uiWorldPosition);
        Vector3 uiObjectEdgePos = uiWorldPosition + uiCamera.transform.up * yExtents ;
        var uiObjectEdgeScreenPos = uiCamera.WorldToScreenPoint(uiObjectEdgePos);
        float halfHeightOfuiObjectScreen = Mathf.Abs((uiObjectEdgeScreenPos - uiObjectScreenPos).y);

        Vector3 startScale = uiObject.transform.localScale;
        float endScaleFloat = halfHeightOfWorldObjectScreen / halfHeightOfuiObjectScreen;
        Vector3 endScale = new Vector3(endScaleFloat, endScaleFloat, 1);

        Ray worldObjectPosRayToUISpace = uiCamera.ScreenPointToRay(worldObjectScreenPos);
        // where does this ray intersect the w-plane of the ball position
        float zTarget = uiWorldPosition.z;
        float zDistPos = worldObjectPosRayToUISpace.origin.z - zTarget;
        float tPos = Mathf.Abs(zDistPos / worldObjectPosRayToUISpace.direction.z);

        Vector3 startPos = uiWorldPosition;
        
        // Project directly behind the object into ui space. Start and end need to be aligned
        Vector3 endPos = worldObjectPosRayToUISpace.GetPoint(tPos);

        // Rotate the Target to fit better in 3d space
        float angleBetween = Vector3.Angle(worldObjectTransform.forward, worldCamera.transform.forward);
        // Rotate takes degrees, and each frame adds turnSpeed times the total elapsed time, so the
        // step grows over the second. For example, a 90° angle gives about 1.571, and a frame at
        // 0.5 s turns about 0.785°. The two target starters in this class pass noRotate true.
        float turnSpeed = 1.0f * Mathf.Deg2Rad * angleBetween / timeAllowed;

        worldObject.SetActive(false);   // get out of the way... lame hack, sorry. 
        while(timeDiff < timeAllowed)
        {
            timeDiff = Time.realtimeSinceStartup - timeStart;
            float factor = timeDiff / timeAllowed;
            float rotateStep = turnSpeed * timeDiff;
            factor = Mathf.Clamp(factor, 0.0f, 1.0f);
            if(!noRotate)
            {
                uiObject.transform.Rotate(Vector3.up, rotateStep);
            }
            uiObject.transform.position = Vector3.Lerp(startPos, endPos, factor);
            uiObject.transform.localScale = Vector3.Lerp(startScale, endScale, factor);
            yield return null;
        }

        worldObject.SetActive(true);   // reattach
        uiObject.SetActive(false);
        ResetObject(uiObject);
    }
    
    public IEnumerator TransitionUIToWorld_Ball(GameObject uiObject, GameObject worldObject)
    {
        float timeStart = Time.realtimeSinceStartup;
        float timeAllowed = 1.0f;
        float timeDiff = 0.0f;

        Camera worldCamera = BattleParameters.MomentCamera;

        // Hack, camera gets destroyed by other stuff
        Camera uiCamera = CardBattleCamera;
        uiCamera.cullingMask = LayerMask.GetMask(new string[]{LayerMask.LayerToName(kUILayer)});
        uiCamera.clearFlags = CameraClearFlags.Depth;

        var worldObjectTransform = worldObject.transform;
        var worldObjectPos = worldObjectTransform.position;
        var worldObjectScreenPos = worldCamera.WorldToScreenPoint(worldObjectPos);

        Bounds worldObjectBounds = new Bounds();
        bool validBounds = false;
        GetObjectFullBounds(worldObjectTransform.gameObject, ref validBounds, ref worldObjectBounds);
        Debug_DrawBounds(worldObjectBounds, Color.red, 5.0f, false);
        
        Vector3 worldObjectEdgePos = worldObjectPos + worldCamera.transform.up * (worldObjectBounds.extents.y);
        Vector3 worldObjectEdgeScreenPos = worldCamera.WorldToScreenPoint(worldObjectEdgePos);
        float halfHeightOfWorldObjectScreen = Mathf.Abs((worldObjectEdgeScreenPos - worldObjectScreenPos).y);

        // Assume it's a poly at the same height as ui stuff
        float yExtents = 0.0f;
        Vector3 uiWorldPosition = Vector3.zero;
        // GetComponentInChildren also checks uiObject itself. The center is the average of the
        // four rect corners and the half height is half the corner y range. With no CanvasRenderer
        // the coroutine ends at once.
        var renderComponent = uiObject.GetComponentInChildren<CanvasRenderer>();
        if(renderComponent != null)
        {
            var renderObj = renderComponent.gameObject;
            RectTransform rectTransform = renderObj.GetComponent<RectTransform>();
            Vector3[] worldCorners = new Vector3[4];
            rectTransform.GetWorldCorners(worldCorners);
            float ymax = worldCorners[0].y;
            float ymin = worldCorners[0].y;
            for(int i=0; i<4; ++i)
            {
                ymax = Mathf.Max(ymax, worldCorners[i].y);
                ymin = Mathf.Min(ymin, worldCorners[i].y);
                uiWorldPosition += worldCorners[i];
            }
            yExtents = (ymax - ymin) * 0.5f;
            uiWorldPosition /= 4.0f;
        }
        else{
            yield break;
        }

        var uiObjectScreenPos = uiCamera.WorldToScreenPoint(uiWorldPosition);
        Vector3 uiObjectEdgePos = uiWorldPosition + uiCamera.transform.up * yExtents ;
        var uiObjectEdgeScreenPos = uiCamera.WorldToScreenPoint(uiObjectEdgePos);
        float halfHeightOfuiObjectScreen = Mathf.Abs((uiObjectEdgeScreenPos - uiObjectScreenPos).y);

        Vector3 startScale = uiObject.transform.localScale;
        float endScaleFloat = halfHeightOfWorldObjectScreen / halfHeightOfuiObjectScreen;
        Vector3 endScale = new Vector3(endScaleFloat, endScaleFloat, 1);

        Ray worldObjectPosRayToUISpace = uiCamera.ScreenPointToRay(worldObjectScreenPos);
        // where does this ray intersect the w-plane of the ball position
        float zTarget = uiWorldPosition.z;
        float zDistPos = worldObjectPosRayToUISpace.origin.z - zTarget;
        float tPos = Mathf.Abs(zDistPos / worldObjectPosRayToUISpace.direction.z);

        // Offset of the visual center from the root pivot, scaled by endScale so the center rather
        // than the pivot lands on the projected point. For example, a center 2 below the pivot
        // with scale 3 puts the pivot 6 above the point.
        var childOffset = uiWorldPosition - uiObject.transform.position;
        var scaledOffset = new Vector3(childOffset.x * endScale.x, childOffset.y * endScale.y, childOffset.z * endScale.z);
        Vector3 startPos = uiObject.transform.position;
        
        Vector3 endPos = worldObjectPosRayToUISpace.GetPoint(tPos) - scaledOffset;

        // Rotate the Target to fit better in 3d space
        float angleBetween = Vector3.Angle(worldObjectTransform.forward, worldCamera.transform.forward);
        float turnSpeed = 1.0f * Mathf.Deg2Rad * angleBetween / timeAllowed;
        
        while(timeDiff < timeAllowed)
        {
            timeDiff = Time.realtimeSinceStartup - timeStart;
            float factor = timeDiff / timeAllowed;
            factor = Mathf.Clamp(factor, 0.0f, 1.0f);
            float rotateStep = turnSpeed * timeDiff;
            // Rotation always runs here; this coroutine has no noRotate switch.
            uiObject.transform.Rotate(Vector3.up, rotateStep);

            Vector3 desiredPostion = Vector3.Lerp(startPos, endPos, factor);
            Vector3 desiredScale = Vector3.Lerp(startScale, endScale, factor);
            uiObject.transform.localScale = desiredScale;
            uiObject.transform.position = desiredPostion;
            yield return null;
        }

        // The world object is not hidden before this loop, yet it is activated here all the same.
        worldObject.SetActive(true);   // reattach
        uiObject.SetActive(false);
        ResetObject(uiObject);
    }

    public void BlendBloom()
    {
        
    }

    private void Debug_DrawBounds(Bounds objectBounds, Color color, float duration, bool depthTest)
    {
        // a is the max corner. b, c and d share its z and close the max-z face, while e to h are
        // the same corners at min z. The twelve lines draw both faces and the four edges joining
        // them.
        Vector3 a = new Vector3(objectBounds.center.x + objectBounds.extents.x,
            objectBounds.center.y + objectBounds.extents.y,
           objectBounds.center.z + objectBounds.extents.z);

       Vector3 b = new Vector3(a.x - objectBounds.size.x,
            a.y,
           a.z);

        Vector3 c = new Vector3(a.x - objectBounds.size.x,
            a.y - objectBounds.size.y,
           a.z);

        Vector3 d = new Vector3(a.x,
            a.y - objectBounds.size.y,
           a.z);

        Vector3 e = new Vector3(a.x,
            a.y,
           a.z - objectBounds.size.z);

        Vector3 f = new Vector3(a.x - objectBounds.size.x,
            a.y,
           a.z - objectBounds.size.z);

        Vector3 g = new Vector3(a.x - objectBounds.size.x,
            a.y - objectBounds.size.y,
           a.z - objectBounds.size.z);

        Vector3 h = new Vector3(a.x,
            a.y - objectBounds.size.y,
           a.z - objectBounds.size.z);

        Debug.DrawLine(a, b, color, duration, depthTest);
        Debug.DrawLine(b, c, color, duration, depthTest);
        Debug.DrawLine(c, d, color, duration, depthTest);
        Debug.DrawLine(d, a, color, duration, depthTest);

        Debug.DrawLine(e, f, color, duration, depthTest);
        Debug.DrawLine(f, g, color, duration, depthTest);
        Debug.DrawLine(g, h, color, duration, depthTest);
        Debug.DrawLine(h, e, color, duration, depthTest);

        Debug.DrawLine(a, e, color, duration, depthTest);
        Debug.DrawLine(b, f, color, duration, depthTest);
        Debug.DrawLine(c, g, color, duration, depthTest);
        Debug.DrawLine(d, h, color, duration, depthTest);
    }

    public void BeginBallAnimaton()
    {
    }

    public void ShowHints()
    {
        // Activates the world hints object from RelevantGameObjects, not the UI Hints field.
        BattleParameters.RelevantGameObjects[BattleParams.RelevantGameObjectTypes.Hints].SetActive(true);
    }

    private void ResetCard(ICardProxy card)
    {
        for (int i = 0; i < kStatNames.Length; ++i)
        {
            GameObject stat = card.GetDockedPlayerCardView().transform.FindChildByName(kStatNames[i]).gameObject;
            if (stat != null) { 
                // Clear any animation triggers
                Animator statAnimator = stat.GetComponent<Animator>();
                // Pending remove and combine triggers are cleared first, so neither can fire after
                // the reset. Only then is the card handed back to its manager.
                statAnimator.ResetTrigger(kRemoveStatTriggerName);
                statAnimator.ResetTrigger(kUseStatTriggerName);
                statAnimator.SetTrigger(kResetStatTriggerName);
            }
        }
        card.ReturnDockedCardToManager();
    }

    public void EndBattle()
    {
        // The start trigger is cleared before the reset trigger is set, so a start that has not
        // yet been consumed cannot replay after the reset.
        CardBattleAnimator.ResetTrigger(kStartBattleTriggerName);
        CardBattleAnimator.SetTrigger(kResetBattleTriggerName);
        CardBattleCamera.cullingMask = originalCullingMask;

        ResetObject(Pog);
        // The target coroutine is stopped before ResetObject(Target), otherwise its next frame
        // would overwrite the reset transform.
        if(targetToWorldRoutine != null)
        {
            StopCoroutine(targetToWorldRoutine);
            targetToWorldRoutine = null;
        }
        ResetObject(Target);
        if(Target != null)
        {
            // ResetObject touches only the root, so this nested child is put back to identity
            // separately.
            var tri = Target.transform.FindChildOnlyByName("NetTargetTri");
            if(tri)
            {
                tri.localRotation = Quaternion.identity;
                tri.localPosition = Vector3.zero;
                tri.localScale = Vector3.one;
            }
        }
        ResetObject(Ball);
        ResetObject(Hints);
        
        if(BattleEnd_CB != null)
        {
            BattleEnd_CB();
        }
        // Removed after the invoke so this battle's callback still fires once. BattleParameters
        // must be non-null here.
        BattleEnd_CB -= BattleParameters.CardBattleEndCB;
    }

    /// <summary>
    /// The parameter hides the component's own gameObject property in this method. The object is
    /// reset to zero position, no rotation and unit scale relative to its parent.
    /// </summary>
    private void ResetObject(GameObject gameObject)
    {
        if(gameObject != null)
        {
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
        }
    }
}
