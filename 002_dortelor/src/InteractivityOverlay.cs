using UnityEngine;
using System.Collections.Generic;
using SportsData;
using dalnevex.soccer;
using System.Text;
using System.Collections;

/// <summary>
/// Match-screen overlay: shows teams, score, time and the two docked cards, runs the chance wheel
/// for a duel and exposes public methods that animation clip events call for sounds and card
/// effects.
/// </summary>
public class InteractivityOverlay : MonoBehaviour
{
	// inspector variables
	[SerializeField] private GameObject ProbabilityWheel;
	[SerializeField] private GameObject WheelFailWedge;
	[SerializeField] private GameObject WheelSuccessWedge;
	[SerializeField] private GameObject WheelArrow;
	[SerializeField] private TMPro.TextMeshProUGUI ResultText;
	[SerializeField] private TMPro.TextMeshProUGUI scoreText;
	[SerializeField] private TMPro.TextMeshProUGUI timeText;
	[SerializeField] private CardProxyPermanent playerCard;
	[SerializeField] private CardProxyPermanent opponentCard;
	[SerializeField] private TMPro.TextMeshProUGUI momentText;
	[SerializeField] private TMPro.TextMeshProUGUI playerName;
	[SerializeField] private TMPro.TextMeshProUGUI opponentName;
	[SerializeField] private TMPro.TextMeshProUGUI probabilityBoxText;
	[SerializeField] private TMPro.TextMeshProUGUI momentMessageText;
	[SerializeField] private GameObject IntroTarget;

	[SerializeField] private Color HighlightSkillColor = Color.yellow;

	private float currentProbability;
	private TargetTypes currentTargetType;

	/// <summary>
	/// Highlight colours per target type; nothing in this class reads them.
	/// </summary>
	static public Dictionary<TargetTypes, Color> TARGETTYPE_TO_COLOR = new Dictionary<TargetTypes, Color>() {
		{ TargetTypes.SUCCESS, new Color( 0.82f, 0.43f, 0f ) },
		{ TargetTypes.NEUTRAL, new Color( 0.7f, 0.7f, 0.7f ) },
		{ TargetTypes.FAILURE, new Color( 0.85f, 0.75f, 0f ) },
	};

	// state
	[HideInInspector]
	public Camera InteractiveOverlayCamera;
	/// <summary>
	/// Saved by SetupOverlayCamera and written back by CleanupOverlayCamera, so the two calls must
	/// be paired and setup must come first.
	/// </summary>
	private int originalCullingMask;
	private CameraClearFlags originalClearFlags = CameraClearFlags.Nothing;
	private float originalCamDepth;
	private bool originalCamEnabled;

	private Coroutine cardTutorialHighlightAnimation;

	private StringBuilder scoreTextBuilder = new StringBuilder( 128 );
	/// <summary>
	/// Cast of -1 marks "no moment yet" until BeginCardBattle sets a real one; the audio helpers
	/// compare against it.
	/// </summary>
	private MatchFlowData.Moment currentMoment = (MatchFlowData.Moment)(-1);
	private CardBattleFlow.BattleParams.CardBattleResult battleResult;

	public void SetupOverlay( dalnevex.soccer.InteractivityInputData inputData )
	{
		scoreTextBuilder.Clear();
		scoreTextBuilder.Append( inputData.playerScore );
		scoreTextBuilder.Append( " - " );
		scoreTextBuilder.Append( inputData.opponentScore );

		// Setup Background with team names and time
		playerName.text = inputData.playerTeamName;
		opponentName.text = inputData.opponentTeamName;
		scoreText.text = scoreTextBuilder.ToString();
		timeText.text = lornerex.sportspecific.MatchFlowUIBehaviourUtil.GetTimeTextForMoment( inputData.MomentTimeSeconds );
		momentText.text = CardSelectMoment.GetMomentCalloutText( inputData.Moment, false );

		// Setup cards
		ClearCards();
		// Only the first selected player and opponent are shown; an empty list throws here.
		OnPlayerCardSelected( inputData.SelectedPlayers[ 0 ] );
		OnOpponentCardSelected( inputData.SelectedOpponents[ 0 ] );
	}

	// for overlay in Tutorial mode
	public void SetupGenericOverlay( MatchFlowData.Moment moment )
	{
		// Tutorial screens get a random score from 1 to 19 per side and fixed placeholder names
		// and time.
		scoreText.text = Random.Range( 1, 20 ) + " - " + Random.Range( 1, 20 );
		playerName.text = "Home Legends";
		opponentName.text = "Away Stars";
		timeText.text = "SB";
		momentText.text = CardSelectMoment.GetMomentCalloutText( moment, false );
	}

	/// <summary>
	/// With init the box text updates at once; otherwise the animator plays on layer 1 and the text
	/// is left for SetNewProbability to set after the fade.
	/// </summary>
	public void UpdateProbability( float newProbability, TargetTypes targetType, bool init )
	{
		float oldProbability = currentProbability;
		currentProbability = newProbability;
		currentTargetType = targetType;

		if ( init )
		{
			SetNewProbability();
		}
		else
		{
			// do not set text here, we want to update it after the animation fade
			animator.Play( "probability_improve" , 1);
		}
	}

	public void SetNewProbability()
	{
		int playerDifference = Interactivity.InteractivityManager.Get().GetActiveGameScript().GetCurrentPlayerDifference();
		// A plus sign is added only for positive values, so 3 shows "+3", 0 shows "0" and -2 shows
		// "-2".
		probabilityBoxText.text = ( playerDifference > 0 ? "+" : string.Empty ) + playerDifference;
		probabilityBoxText.faceColor = (Color32)CardSelectMoment.GetTextColor( playerDifference );
	}

	public void OnPlayerCardSelected( PlayerData p )
	{
		OnSelectedHelper( playerCard, p );
	}

	public void OnOpponentCardSelected( PlayerData p )
	{
		OnSelectedHelper( opponentCard, p );
	}

	public void ClearCards()
	{
		OnSelectedHelper( playerCard, null );
		OnSelectedHelper( opponentCard, null );
	}

	// reusable cardinitparams so we don't keep allocating new ones for every card each time we dock one
	private CardTypes.CardInitParams _initParams = new CardTypes.CardInitParams( CardTypes.CardPrefabType.Large, CardTypes.CardSize.Large, false, null, null );

	/// <summary>
	/// A null player returns the docked card to the manager; otherwise the shared _initParams is
	/// reset and reused, so its fields must be set again before each dock.
	/// </summary>
	private void OnSelectedHelper( CardProxyPermanent card, PlayerData p )
	{
		if ( p == null )
		{
			card.ReturnDockedCardToManager();
		}
		else
		{
			_initParams.Reset();
			_initParams.Size = CardTypes.CardSize.Large;
			// The card's ambient effect is released straight after docking, so a freshly docked
			// card starts without effects until the animation events turn them back on.
			BaseCardViewProxy cardView = (BaseCardViewProxy)card.DockCard( p, _initParams );
			// stop all ambient fx for this card
			// should add a fn call to go through a CardProxy too instead of doing an extra get on the card view here
			card.GetDockedPlayerCardView().ReleaseCardEffect();
		}
	}

	/// <summary>
	/// Shows only layer 23 and clears depth alone, so it draws over what is already rendered
	/// without wiping it.
	/// </summary>
	public void SetupOverlayCamera()
	{
		originalCullingMask = InteractiveOverlayCamera.cullingMask;
		originalClearFlags = InteractiveOverlayCamera.clearFlags;
		originalCamDepth = InteractiveOverlayCamera.depth;
		originalCamEnabled = InteractiveOverlayCamera.enabled;

		// change the overlay camera clearflags and culling mask
		// this renders the interactive overlay above other overlays because of its depth.
		InteractiveOverlayCamera.cullingMask = LayerMask.GetMask( LayerMask.LayerToName( 23 ) );
		InteractiveOverlayCamera.clearFlags = CameraClearFlags.Depth;
		InteractiveOverlayCamera.enabled = true;

		// overlay depth values seem to be greater than 10
		// override with depth below all other overlay cameras
		InteractiveOverlayCamera.depth = -25f;
	}

	public void CleanupOverlayCamera()
	{
		// reset camera back to original state
		InteractiveOverlayCamera.cullingMask = originalCullingMask;
		InteractiveOverlayCamera.clearFlags = originalClearFlags;
		InteractiveOverlayCamera.depth = originalCamDepth;
		InteractiveOverlayCamera.enabled = originalCamEnabled;
	}

	/// <summary>
	/// Toggles the card's "Review" child and its glow; the coroutine handle is shared with the
	/// opponent highlight, so only one glow can run, and turning either side off stops it.
	/// </summary>
	public void SetPlayerCardTutorialHighlight( bool active )
	{
		Transform review = playerCard.transform.FindChildOnlyByName( "Review" );
		if ( review != null )
		{
			review.gameObject.SetActive( active );
			if ( cardTutorialHighlightAnimation != null && !active )
			{
				StopCoroutine( cardTutorialHighlightAnimation );
				cardTutorialHighlightAnimation = null;
			}
			else if ( cardTutorialHighlightAnimation == null && active )
			{
				cardTutorialHighlightAnimation = StartCoroutine( review.GetComponentInChildren<Animation>().Play( "GlowAlpha", false ) );
			}
		}
	}

	public void SetOpponentCardTutorialHighlight( bool active )
	{
		Transform review = opponentCard.transform.FindChildOnlyByName( "Review" );
		if ( review != null )
		{
			review.gameObject.SetActive( active );
			if ( cardTutorialHighlightAnimation != null && !active )
			{
				StopCoroutine( cardTutorialHighlightAnimation );
				cardTutorialHighlightAnimation = null;
			}
			else if ( cardTutorialHighlightAnimation == null && active )
			{
				cardTutorialHighlightAnimation = StartCoroutine( review.GetComponentInChildren<Animation>().Play( "GlowAlpha", false ) );
			}
		}
	}

	private Animator animator;
	void Start()
	{
		animator = GetComponent<Animator>();
	}

	void Awake()
	{
		ResultText.enabled = false;
		// Starts hidden; InitOverlay sets alpha back to 1 when a battle or hidden moment begins.
		gameObject.GetComponent<CanvasGroup>().alpha = 0;
	}

	// interactive overlay animation control
	public void BeginCardBattle( bool skipCardBattleAnims, MatchFlowData.Moment moment, CardBattleFlow.BattleParams.CardBattleResult result, bool overtime, bool lastplay )
	{
		// Clears the hide flag so that EndPresentation plays its outro again for this battle.
		mHideCardsForEntireMatch = false;
		currentMoment = moment;
		battleResult = result;
		InitOverlay();
		if ( skipCardBattleAnims )
		{
			// When animations are skipped the battle counts as already over, so IsCardBattleOver
			// reports true at once.
			InCardBattle = false;
			animator.Play( "idle_cards_down" );
		}
		else
		{
			InCardBattle = true;
			// Overtime takes priority over last play; only one extra message is shown.
			if ( overtime )
			{
				momentMessageText.text = I2.Loc.LocalizationManager.GetTermTranslation( "Interactivity/INTERACTIVITY_CARDBATTLE_OVERTIME", false );
				animator.Play( "extra_message" );
			}
			else if ( lastplay )
			{
				momentMessageText.text = I2.Loc.LocalizationManager.GetTermTranslation( "Interactivity/INTERACTIVITY_CARDBATTLE_LASTPLAY", false );
				animator.Play( "extra_message" );
			}
			else
			{
				animator.Play( "show_team_score_header" );
			}
		}

		// Reset the pie target to 50/50
		Interactivity.NetTrigger disc = IntroTarget.GetComponent<Interactivity.NetTrigger>();
		Interactivity.ProbabilityTargetManager.TargetParams initialParams = new Interactivity.ProbabilityTargetManager.TargetParams();
		initialParams.MomentScale = IntroTarget.transform.localScale.x;
		initialParams.TargetProbability = 0f;
		initialParams.Type = TargetTypes.SUCCESS;
		disc.TargetSetup( initialParams );
		disc.SetTargetHiddenState( false );
		// The intro disc is reset to a 50 percent pie with its target shown on every battle start.
		disc.SetPie( InitialPiePercent, false );
	}

	private static readonly float InitialPiePercent = 50f;

	private bool mHideCardsForEntireMatch = false;
	/// <summary>
	/// The flag is cleared before InitOverlay and set again afterwards, so EndPresentation returns
	/// early and the cards stay off screen for this moment.
	/// </summary>
	public void HideCardsForEntireMoment()
	{
		mHideCardsForEntireMatch = false;
		// This is an abuse of the system to stop the cards from being on screen
		InitOverlay();
		InCardBattle = false; // this way we don't play the animation to raise cards. :)
		animator.Play( "idle" );
		mHideCardsForEntireMatch = true;
	}

	public void InitOverlay()
	{
		// Reset the wheel if it was not reset last execution
		WheelArrow.RectTransform().localRotation = Quaternion.identity;
		ProbabilityWheel.SetActive( false );

		// shared
		InProbabilityPresentation = false;
		SpinWasSuccessful = false;

		// random
		ResultText.enabled = false;

		// event based
		finishFade = false;
		animator.SetBool( "MomentOver", false );
		gameObject.GetComponent<CanvasGroup>().alpha = 1;
	}

	public void DisableOverlay()
	{
		gameObject.GetComponent<CanvasGroup>().alpha = 0;
	}

	public void CardBattleOver()
	{
		InCardBattle = false;
	}

	public bool IsCardBattleOver()
	{
		return !InCardBattle;
	}

	private bool InCardBattle = false;

	private bool finishFade = false;
	/// <summary>
	/// Has no caller in this class; presumably set by an animation event, and it stays true until
	/// InitOverlay clears it.
	/// </summary>
	private void FinishFade()
	{
		finishFade = true;
	}
	public bool ShouldFinishFade()
	{
		return finishFade;
	}

	public void EndPresentation()
	{
		if (mHideCardsForEntireMatch)
		{
			return;
		}
		animator.Play( "cards_down_to_away" );
		animator.SetBool( "MomentOver", true );
		ProbabilityWheel.SetActive( false );
	}

	// these methods are utilized by events in the animation clips for card battle results
	public void BeginCardAmbient()
	{
		playerCard.GetDockedPlayerCardView().ApplyAmbientEffect();
		opponentCard.GetDockedPlayerCardView().ApplyAmbientEffect();
	}

	/// <summary>
	/// Exactly 50 counts as a draw and neither card gets an effect.
	/// </summary>
	public void ExplodeWinner()
	{
		if ( currentProbability > 50f )
		{
			playerCard.GetDockedPlayerCardView().ApplyAmbientEffect();
		}
		else if ( currentProbability < 50f )
		{
			opponentCard.GetDockedPlayerCardView().ApplyAmbientEffect();
		}
	}

	public void PopWinner()
	{
		if ( currentProbability > 50f )
		{
			StartCoroutine( playerCard.gameObject.animation.Play( "card_win_pop", false ) );
		}
		else if ( currentProbability < 50f )
		{
			StartCoroutine( opponentCard.gameObject.animation.Play( "card_win_pop", false ) );
		}
	}

	public void ShowCardAmbient()
	{
		playerCard.GetDockedPlayerCardView().SetEffectActive( true );
		opponentCard.GetDockedPlayerCardView().SetEffectActive( true );
	}

	public void HideCardAmbient()
	{
		playerCard.GetDockedPlayerCardView().SetEffectActive( false );
		opponentCard.GetDockedPlayerCardView().SetEffectActive( false );
	}

	public void ExplodeCard( bool player )
	{
		if ( player )
		{
			playerCard.GetDockedPlayerCardView().PlayExplosiveEffect();
			opponentCard.GetDockedPlayerCardView().SetEffectActive( false );
		}
		else
		{
			playerCard.GetDockedPlayerCardView().SetEffectActive( false );
			opponentCard.GetDockedPlayerCardView().PlayExplosiveEffect();
		}
	}

	public void PlayAudio( string eventId )
	{
		AudioController.Play( eventId );
	}

	/// <summary>
	/// The comma list is indexed by the CardBattleResult value, so the entry order must follow that
	/// enum; a list that is too short plays nothing.
	/// </summary>
	public void PlayAudioFromResult_WLD( string sounds )
	{
		char[] c = { ',' };
		string[] eventIds = sounds.Split( c );

		int resultIdx = (int)battleResult;

		if ( resultIdx < eventIds.Length )
		{
			AudioController.Play( eventIds[ resultIdx ].Trim() );
		}
	}

	/// <summary>
	/// Order in the list is offense, defense, jump ball; the jump ball check comes first so it
	/// takes priority over the other two.
	/// </summary>
	public void PlayAudioOffenseDefense( string csvEventIds )
	{
		string[] eventIds = csvEventIds.Split( ',' );

		if ( currentMoment == MatchFlowData.Moment.JumpBall && eventIds.Length > 2 )
		{
			//JUMP BALL PLAY
			AudioController.Play( eventIds[ 2 ].Trim() );
		}
		else if ( MatchFlowData.GetIsOffensiveMoment( currentMoment ) && eventIds.Length > 0 )
		{
			//OFFSENSE PLAY
			AudioController.Play( eventIds[ 0 ].Trim() );
		}
		else if ( MatchFlowData.GetIsDefensiveMoment( currentMoment ) && eventIds.Length > 1 )
		{
			//DEFENSIVE PLAY
			AudioController.Play( eventIds[ 1 ].Trim() );
		}
	}

	public void PlayAudioOffensive( string eventId )
	{
		if ( MatchFlowData.GetIsOffensiveMoment( currentMoment ) )
		{
			//OFFSENSE PLAY
			AudioController.Play( eventId.Trim() );
		}
	}

	public void PlayAudioDefensive( string eventId )
	{
		if ( MatchFlowData.GetIsDefensiveMoment( currentMoment ) )
		{
			//DEFENSIVE PLAY
			AudioController.Play( eventId.Trim() );
		}
	}

	// End Callbacks

	// probability presentation
	public void BeginProbabilityPresentation( float playerProbability, float spinTime, System.Action<bool> rollCallback )
	{
		this.playerProbability = playerProbability;
		InProbabilityPresentation = true;
		this.rollCallback = rollCallback;
		spinType = spin_type.RANDOM;
		this.spinTime = spinTime;
		OnSpinnerIn();
	}

	/// <summary>
	/// The success wedge is centred on 0 degrees and spans playerProbability*360. A winner lands
	/// within half the wedge on a random side; a loser lands in the rest. For example, 0.25 gives a
	/// wedge of 90, winners within 45 of 0 and losers from 45 to 315.
	/// </summary>
	public void ChooseSpinFinishAngle( bool isWinner, float playerProbability )
	{
		float maxSuccessAngle = playerProbability * 360f;

		if ( isWinner )
		{
			spinFinishAngle = maxSuccessAngle * Random.value / 2.0f; // centered at 0
			if ( Interactivity.Util.RandBool() )
			{
				spinFinishAngle = 360f - spinFinishAngle;
			}
		}
		else
		{
			spinFinishAngle = UnityEngine.Random.Range( maxSuccessAngle / 2.0f, 360f - maxSuccessAngle / 2.0f );
		}
	}

	public void BeginPredictedProbabilityPresentation( bool isWinner, float playerProbability, float spinTime, System.Action<bool> rollCallback )
	{
		this.playerProbability = playerProbability;
		InProbabilityPresentation = true;
		this.rollCallback = rollCallback;
		spinType = spin_type.PREDICTED;
		this.spinTime = spinTime;
		ChooseSpinFinishAngle( isWinner, playerProbability );
		OnSpinnerIn();
	}

	/// <summary>
	/// The wheel keeps spinning until EndProbabilityEventBasedPresentation is called, and then
	/// stops on the angle chosen here.
	/// </summary>
	public void BeginProbabilityEventBasedPresentation( bool isWinner, float playerProbability, System.Action<bool> rollCallback )
	{
		this.playerProbability = playerProbability;
		InProbabilityPresentation = true;
		this.rollCallback = rollCallback;
		spinType = spin_type.EVENT;
		EndSpinnerEvent = false;
		ChooseSpinFinishAngle( isWinner, playerProbability );
		OnSpinnerIn();
	}

	public void EndProbabilityEventBasedPresentation()
	{
		EndSpinnerEvent = true;
	}

	private void OnSpinnerIn()
	{
		ProbabilityWheel.SetActive( true );
		CreatePieMesh( playerProbability );

		Vector3 eulerAngles = WheelArrow.RectTransform().localRotation.eulerAngles;
		eulerAngles.z = 0.0f;
		WheelArrow.RectTransform().localRotation = Quaternion.Euler( eulerAngles );

		ResultText.enabled = false;
		switch ( spinType )
		{
		case spin_type.PREDICTED:
			StartCoroutine( PredictedSpinWheel() );
			break;
		case spin_type.EVENT:
			StartCoroutine( SpinWheelEventDriven() );
			break;
		default:
		case spin_type.RANDOM:
			StartCoroutine( SpinWheel() );
			break;
		}
	}

	public bool IsProbabilityPresentationOver()
	{
		return !InProbabilityPresentation;
	}

	// state private variables for the entire presentation life
	private float playerProbability;
	private bool InProbabilityPresentation = false;
	[HideInInspector]
	public bool SpinWasSuccessful = false;
	enum spin_type
	{
		RANDOM,
		PREDICTED,
		EVENT
	};
	spin_type spinType = spin_type.RANDOM;
	private float spinFinishAngle;
	private float spinTime;

	private System.Action<bool> rollCallback;
	private bool EndSpinnerEvent;

	private void Update()
	{

	}

	/// <summary>
	/// The 90 degree offset lines the arrow's zero up with the wedge centre; the result is wrapped
	/// into 0..360 and then tested against the half-width of the success wedge on either side of 0.
	/// </summary>
	private void OnSpinComplete( float endRot )
	{
		endRot -= 90f;
		if ( endRot > 360f )
		{
			endRot -= 360f;
		}
		else if ( endRot < 0f )
		{
			endRot += 360f;
		}

		// Example: a SuccessFraction of 0.4 gives 72, so any angle at or above 288, or at or below
		// 72, wins.
		float success = ( SuccessFraction * 360f ) / 2f;
		if ( ( endRot >= ( 360f - success ) ) || ( endRot <= success ) )
		{
			// Select success wedge
			ResultText.text = "WINNER !";
			SpinWasSuccessful = true;
		}
		else
		{
			// select failure wedge
			ResultText.text = "BUY BETTER CARDS !";
			SpinWasSuccessful = false;
		}
		ResultText.enabled = true;
		Debug.Log( "End Rotation: " + endRot );
		Debug.Log( "spinner rot 1: " + ( 360f - success ) + " spinner rot 2: " + ( success ) );

		// The callback runs before InProbabilityPresentation is cleared, so pollers see the result
		// already set.
		if ( rollCallback != null )
		{
			rollCallback( SpinWasSuccessful );
		}

		InProbabilityPresentation = false;
	}

	private void RotateSpinner( float delta, float speed )
	{
		Vector3 eulerAngles = WheelArrow.RectTransform().localRotation.eulerAngles;
		eulerAngles.z = NormalizeAngle( eulerAngles.z - ( speed ) * delta );
		WheelArrow.RectTransform().localRotation = Quaternion.Euler( eulerAngles );
	}

	private float NormalizeAngle( float ang )
	{
		// Adding 360 before the second modulo maps negative angles into 0..360, so -30 becomes
		// 330.
		return ( 360 + ( ang % 360 ) ) % 360;
	}

	public IEnumerator SpinWheel()
	{
		// this one uses two timespans first is full speed, second is slow and then stop
		float hold_time = spinTime / 3f;
		float slow_down_time = hold_time * 2f;

		// yeah 'full speed' is vague but unity does weird things with big deltas.
		float thrust = Random.Range( 1000.0f, 1200.0f );
		float start_time = Time.realtimeSinceStartup;
		// hold
		while ( ( Time.realtimeSinceStartup - start_time ) < hold_time )
		{
			RotateSpinner( Time.unscaledDeltaTime, thrust );
			yield return null;
		}

		// now slow down
		const float rad90 = Mathf.PI / 2;
		start_time = Time.realtimeSinceStartup;
		for ( ; ; )
		{
			// note the frac time could actually be greather than 1
			float frac_time = ( Time.realtimeSinceStartup - start_time ) / slow_down_time;
			if ( frac_time >= 1f )
			{
				break;
			}
			float cur_rad = Mathf.Lerp( rad90, 0f, frac_time );
			RotateSpinner( Time.unscaledDeltaTime, Mathf.Sin( cur_rad ) * thrust );
			yield return null;
		}

		// normalize the rotation here because our slow down function has an error
		// in this case the normalized degree value will be like 355. this is actually
		// progressing us forward further, since the error is placing us in the past and
		// not the future at this point.
		OnSpinComplete( WheelArrow.RectTransform().localRotation.eulerAngles.z );
	}

	public IEnumerator PredictedSpinWheel()
	{
		// this is a 2 stage process, first the wheel accelerates up to the top speed
		// then slows down to stop at the final desired rotation

		// first accelerate and keep track of the total degree of rotation
		float finishRot = spinFinishAngle + 90f;
		if ( finishRot > 360f ) { finishRot -= 360f; }

		// when we slow down, ideally the wheel will not wrap around twice, so we need to
		// calculate the actual time to fit the spin and slow down to get two full wraps
		float full_rot_time = 0.25f;
		// Full speed uses two thirds of spinTime, rounded down to whole 0.25 second turns, so it
		// ends back at 0 degrees. For example, a spinTime of 3 gives 8 turns in 2 seconds, and the
		// slow-down then has 1 second, 4 extra turns plus finishRot.
		float full_speed_time = ( spinTime / 3.0f ) * 2f;
		float num_fast_rots = Mathf.Floor( full_speed_time / full_rot_time );
		full_speed_time = num_fast_rots * full_rot_time;
		float rot_fast = num_fast_rots * 360f;

		float start_time = Time.realtimeSinceStartup;
		Vector3 angVec = new Vector3( 0, 0, 0 );
		for ( ; ; )
		{
			float time_frac = Mathf.Clamp( ( Time.realtimeSinceStartup - start_time ) / full_speed_time, 0f, 1f );
			float ang = Mathf.Lerp( 0f, rot_fast, time_frac );

			angVec.z = NormalizeAngle( ang );
			WheelArrow.RectTransform().localRotation = Quaternion.Euler( angVec );
			if ( time_frac >= 1f )
			{
				break;
			}
			yield return null;
		}

		// now slow down
		float slow_down_time = spinTime - full_speed_time;
		start_time = Time.realtimeSinceStartup;
		float num_slow_rots = Mathf.Floor( slow_down_time / full_rot_time );
		for ( ; ; )
		{
			// note the frac time could actually be greather than 1
			float time_frac = Mathf.Clamp( ( Time.realtimeSinceStartup - start_time ) / slow_down_time, 0f, 1f );
			float ang = Mathf.Lerp( 0f, num_slow_rots * 360f + finishRot, time_frac );

			angVec.z = NormalizeAngle( ang );
			WheelArrow.RectTransform().localRotation = Quaternion.Euler( angVec );
			if ( time_frac >= 1f )
			{
				break;
			}
			yield return null;
		}

		// normalize the rotation here because our slow down function has an error
		// in this case the normalized degree value will be like 355. this is actually
		// progressing us forward further, since the error is placing us in the past and
		// not the future at this point.
		float endRot = WheelArrow.RectTransform().localRotation.eulerAngles.z;
		// The planned finishRot is used rather than the arrow's reported angle, so the result
		// always matches the angle chosen up front.
		OnSpinComplete( finishRot );
	}

	public IEnumerator SpinWheelEventDriven()
	{
		// first accelerate and keep track of the total degree of rotation
		float finishRot = spinFinishAngle + 90;
		if ( finishRot > 360f ) { finishRot -= 360; }
		float thrust = 1400f;

		float start_time = Time.realtimeSinceStartup;
		for ( ; ; )
		{
			// check if we interrupted
			if ( EndSpinnerEvent )
			{
				Vector3 angs = WheelArrow.RectTransform().localRotation.eulerAngles;
				float newAngle = NormalizeAngle( angs.z - ( thrust ) * Time.unscaledDeltaTime );

				// if we're close to stopping, just force to the final angle
				if ( angs.z < finishRot )
				{
					if ( newAngle > angs.z && newAngle < finishRot )
					{
						angs.z = finishRot;
						WheelArrow.RectTransform().localRotation = Quaternion.Euler( angs );
						break;
					}
					else
					{
						// just move the spinner
					}
				}
				else
				{
					if ( newAngle < finishRot )
					{
						angs.z = finishRot;
						WheelArrow.RectTransform().localRotation = Quaternion.Euler( angs );
						break;
					}
					else
					{
						// just move the spinner
					}
				}

				// just move the spinner
				angs.z = newAngle;
				WheelArrow.RectTransform().localRotation = Quaternion.Euler( angs );
			}
			else
			{
				// we are still spinning
				RotateSpinner( Time.unscaledDeltaTime, thrust );
			}
			yield return null;
		}

		OnSpinComplete( finishRot );
	}

	private float SuccessFraction;
	public void CreatePieMesh( float success_amount )
	{
		// the center will always be at 0, 0
		// the radius will be the dimensions of the pie chart
		// there is a spinner indicator at the top
		SuccessFraction = success_amount;

		// figure out the pie dims from the one on the screen
		RectTransform _fail_trans = WheelFailWedge.RectTransform();
		Rect pie_rect = _fail_trans.rect;
		float pie_width = ( pie_rect.xMax - pie_rect.xMin );
		float pie_height = ( pie_rect.yMax - pie_rect.yMin );

		float deg_per_sweep = 12.0f;
		// 12 degree steps give 30 rim points plus the centre at index 0, so 31 vertices and 30
		// triangles.
		int num_tris = (int)( 360f / deg_per_sweep ) + 1;

		// init the meshes
		if ( FailMesh == null )
		{
			FailMesh = new Mesh();

			// there will be one tri every sweep with 12 degrees
			// plus the center
			FailMesh.vertices = new Vector3[ num_tris ];

			// need indices for the fail mesh
			FailMesh.triangles = new int[ ( num_tris - 1 ) * 3 ];

			WheelFailWedge.GetComponent<MeshFilter>().mesh = FailMesh;

			SuccessMesh = new Mesh();
			SuccessMesh.vertices = new Vector3[ num_tris ];
			WheelSuccessWedge.GetComponent<MeshFilter>().mesh = SuccessMesh;
		}

		// update the verts
		Vector3[] fail_verts = FailMesh.vertices;
		Vector3[] success_verts = SuccessMesh.vertices;
		for ( int i = 1; i < num_tris; i++ )
		{
			float deg = ( i - 1 ) * deg_per_sweep;
			float rad = deg * Mathf.Deg2Rad;
			float vx = Mathf.Cos( rad ) * pie_width / 2.0f;
			float vy = Mathf.Sin( rad ) * pie_height / 2.0f;

			// fail mesh gets a full 360 degree
			fail_verts[ i ].x = vx;
			fail_verts[ i ].y = vy;

			// if we have a full pct success we wont even bother with success mesh
			if ( success_amount == 1f )
			{
				success_verts[ i ].x = vx;
				success_verts[ i ].y = vy;
			}
		}
		FailMesh.vertices = fail_verts;

		// the verts for the success mesh will be a subset of the verts from the fail mesh
		// so we just reassign some of them to be the origin and leave some of them alone
		if ( success_amount != 1f )
		{
			// update the success mesh with a different timing
			float sweeping_deg = 360f * success_amount;
			int num_sweeps = Mathf.FloorToInt( sweeping_deg / deg_per_sweep );

			// first and last vert will always be a degenerate case
			int num_sweep_verts = num_sweeps + 2;
			// The wedge is split into whole sweeps, and rim points past the last one collapse to
			// the origin, giving zero-area triangles. It is drawn symmetric about 0 degrees and
			// sized 2 units wider than the fail disc so it covers the disc's edge. A
			// success_amount below 1/30 gives zero sweeps and divides by zero.
			float actual_deg = sweeping_deg / num_sweeps;
			float half_ang_deg = ( sweeping_deg / 2f ) * Mathf.Deg2Rad;
			for ( int i = 1; i < num_tris; i++ )
			{
				float x = 0;
				float y = 0;
				if ( i < num_sweep_verts )
				{
					float deg = ( i - 1 ) * actual_deg;
					float rad = deg * Mathf.Deg2Rad - half_ang_deg;
					x = Mathf.Cos( rad ) * ( pie_width + 2f ) / 2.0f;
					y = Mathf.Sin( rad ) * ( pie_height + 2f ) / 2.0f;
				}
				success_verts[ i ].x = x;
				success_verts[ i ].y = y;
			}
		}

		SuccessMesh.vertices = success_verts;

		// update the indices for the success mesh
		int[] indices = FailMesh.triangles;
		for ( int i = 0; i < num_tris - 1; i++ )
		{
			indices[ i * 3 ] = 0;
			indices[ i * 3 + 1 ] = i + 1;
			// The last triangle closes back to rim point 1, so the fail disc forms a full ring;
			// the success mesh shares these indices.
			indices[ i * 3 + 2 ] = i + 2 == num_tris ? 1 : i + 2;
		}
		FailMesh.triangles = indices;
		SuccessMesh.triangles = indices;
	}

	private Mesh FailMesh;
	private Mesh SuccessMesh;

	private IEnumerator FillTargetDisc( float timeToFill )
	{
		yield return StartCoroutine( IntroTarget.GetComponent<Interactivity.NetTrigger>().AnimatePie( currentProbability, timeToFill, false ) );
	}

	public void FadeOverlay( float from, float to, float time )
	{
		StartCoroutine( FadeCanvasGroup( gameObject.GetComponent<CanvasGroup>(), time, from, to ) );
	}

	/// <summary>
	/// Uses real time, so fades run even when timeScale is zero; the last frame may pass the end
	/// point, since the lerp factor clamps at 1.
	/// </summary>
	private IEnumerator FadeCanvasGroup( CanvasGroup group, float fadeTime, float from, float to, System.Action cb = null )
	{
		float timeStart = Time.realtimeSinceStartup;
		float timeDiff = 0f;
		while ( timeDiff < fadeTime )
		{
			timeDiff = Time.realtimeSinceStartup - timeStart;
			float factor = timeDiff / fadeTime;
			group.alpha = UnityEngine.Mathf.Lerp( from, to, factor );
			yield return null;
		}

		if ( cb != null )
		{
			cb();
		}
	}
}
