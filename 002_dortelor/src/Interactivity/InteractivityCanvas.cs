using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

using lornerex.sportspecific;
using dalnevex.soccer;
using SportsData;


/// <summary>
/// Handles main logic for the UI interface of interactivity.
/// That will be constructed in 2D
/// </summary>
namespace Interactivity
{
	public class InteractivityCanvas : MonoBehaviour
	{
		#region Serialized Fields/Properties

		//   The UI area where time is represented on the screen.
		[SerializeField]
		GameObject          Timer;
		public TimerUIScript TimerUI
		{
			get
			{
				return Timer.GetComponent<TimerUIScript>();
			}
		}

		//  The main coach dialog box
		[SerializeField]
		GameObject          CoachBox;
		public GameObject   CoachBoxUI
		{
			get
			{
				return CoachBox;
			}
		}

		// Text area where end of play feedback shows
		[SerializeField]
		GameObject          FeedbackLabel;
		public TMPro.TextMeshProUGUI FeedbackLabelUI
		{
			get
			{
				return FeedbackLabel.GetComponent<TMPro.TextMeshProUGUI>();
			}
		}

		// Text area where score is indicated at the end of moments
		[SerializeField]
		GameObject          ScoreLabel;
		public TMPro.TextMeshProUGUI ScoreLabelUI
		{
			get
			{
				return ScoreLabel.GetComponent<TMPro.TextMeshProUGUI>();
			}
		}

		//   Yards indicator text
		[SerializeField]
		TMPro.TextMeshProUGUI     YardsIndicatorText = null;

		//   Wind indicator text
		[SerializeField]
		TMPro.TextMeshProUGUI     WindIndicatorText = null;

		// Animation component attached to interactivity
		Animator            AnimatorComp        = null;

		// Score UI for current player score
		[SerializeField]
		TMPro.TextMeshProUGUI     LeftScoreText = null;

		// Score Ui for current opponent score
		[SerializeField]
		TMPro.TextMeshProUGUI     RightScoreText = null;

		// Text area where touchdown will show
		TMPro.TextMeshProUGUI     TouchdownText = null;

		// background for touchdown text area
		GameObject          BG_Touchdown = null;

		// Basic score popup. Shows when basic score is given
		[SerializeField]
		GameObject          BasicScore = null;

		// Where basic score value will show
		TMPro.TextMeshProUGUI     BasicScoreText = null;

		// Wind indicator control (visual wind indicator)
		[SerializeField]
		WindIndicatorControl windUI;
		public WindIndicatorControl WindUI
		{
			get
			{
				return windUI;
			}
		}

		/// <summary>
		/// Use this to hide wind and yards
		/// </summary>
		public void HideWindAndYards()
		{
			// The same 0.3 s fades are used for show and hide. A show during a running hide is not
			// cancelled, so both coroutines write the alpha until the hide ends.
			StartCoroutine(FadeCanvasGroup(windUI.gameObject.GetComponent<CanvasGroup>(), true, 0.3f));
			StartCoroutine(FadeCanvasGroup(YardsIndicator.GetComponent<CanvasGroup>(), true, 0.3f));
		}

		/// <summary>
		/// Use this to show wind and yards
		/// </summary>
		public void ShowWindAndYards()
		{
			StartCoroutine(FadeCanvasGroup(windUI.gameObject.GetComponent<CanvasGroup>(), false, 0.3f));
			StartCoroutine(FadeCanvasGroup(YardsIndicator.GetComponent<CanvasGroup>(), false, 0.3f));
		}
		
		#endregion
		#region Class Structure Definitions
		#endregion
		#region Variable Definitions

		static readonly Color EasyYardsColor = new Color(0.25098039f, 0.67058825f, 0.14901961f, 1.0f);
		static readonly Color HardYardsColor = new Color(0.99607843f, 0.0f, 0.0f, 1.0f);
		static readonly Color GenericYardsColor = new Color(0.99607843f, 0.8235294f, 0.19607843f, 1.0f);

		List<GameObject> MomentPogs             = new List<GameObject>();

		public static Color PogYellow           = new Color(0.93333334f, 0.76862746f, 0.0f, 1.0f);

		public static Color PogBlue             = new Color(0.29411766f, 0.40392157f, 0.73333335f, 1.0f);

		string              mCurrentFeedback    = string.Empty;

		Dictionary<GameObject,Color>  baseColors    = new Dictionary<GameObject, Color> ();

		System.Action       FieldGoalIntoFinished;

		// Game Info and related UI members
		GameObject          GameInfoUI;
		GameObject          GameInfoTouchdownOverlay;
		TMPro.TextMeshProUGUI     GameInfoTouchdownOverlayText;
		bool                GameInfoFaded = true;
		GameObject          PlayerTouchdownUI;
		TMPro.TextMeshProUGUI     PlayerTouchdownScoreText;
		TMPro.TextMeshProUGUI     OpponentTouchdownScoreText;
		TMPro.TextMeshProUGUI     TouchdownScoreText;
		GameObject          YardsIndicator;

		// Skill Game UI and related members
		int mSkillGameScore;
		GameObject          SkillGameUI;
		[SerializeField]
		TMPro.TextMeshProUGUI     SkillGameScore;
		[SerializeField]
		TMPro.TextMeshProUGUI     SkillGameScoreAdd;
		[SerializeField]
		TMPro.TextMeshProUGUI     SkillGameTopScore;
		[SerializeField]
		TMPro.TextMeshProUGUI     SkillGameAttemptLabel;

		// Pause Menu UI
		GameObject          PauseButton;
		GameObject          PauseMenu;
		GameObject          PauseOptions;
		GameObject          PauseQuitOptions;

		[SerializeField]
		protected CanvasGroup TutorialControls;

		GameObject          TutorialPracticeButton;
		GameObject          ContinueButton;
		GameObject          ContinueCenterButton;
		TMPro.TextMeshProUGUI     TutorialPraiseText;
		TMPro.TextMeshProUGUI     TutorialInstructionText;
		TMPro.TextMeshProUGUI     ContinueText;

		TMPro.TextMeshProUGUI     GameTypeText;
		TMPro.TextMeshProUGUI     PeriodText;
		TMPro.TextMeshProUGUI     PlayerScoreText;
		TMPro.TextMeshProUGUI     OpponentScoreText;
		GameObject          OpponentBall;
		GameObject          PlayerBall;
		GameObject          GameBall;
		GameObject          CurrentMomentPog;
		Image               PlayerBallArrow;
		Image               OpponentBallArrow;
		int                 m_iPlayerScore = 0;
		int                 m_iOpponentScore = 0;
		int                 m_iPlayerScoreAfterMoment = 0;
		int                 m_iOpponentScoreAfterMoment = 0;

		/// <summary>
		/// The amount of yards left in the possession
		/// </summary>
		int                 m_iYardsLeft = 0;

		/// <summary>
		/// The force of the wind
		/// </summary>
		int                 m_iWindForce = 0;

		/// <summary>
		/// Is the game info area currently fading?
		/// </summary>
		bool                bFadingGameInfo = false;

		/// <summary>
		/// Is the interactive tutorial currently being shown?
		/// </summary>
		bool                mInteractiveTutorialUp = false;

		/// <summary>
		/// Should the tutorial continue (go from showing video to interactivity)?
		/// </summary>
		bool                shouldTutorialContinue = false;

		/// <summary>
		/// Is the game ticker running?
		/// </summary>
		bool                gameTickerPresentationRunning = false;

		#endregion
		#region Setup Functions

		/// <summary>
		/// Called at the beginning of execution
		/// </summary>
		protected void Awake()
		{
			AnimatorComp        = GetComponent<Animator>();
			BasicScoreText      = BasicScore.transform.FindChildOnlyByName("BasicScoreText").GetComponent<TMPro.TextMeshProUGUI>();
			TouchdownText       = transform.FindChildOnlyByName("TMPro_Touchdown").GetComponent<TMPro.TextMeshProUGUI>();
			BG_Touchdown        = transform.FindChildOnlyByName("BG_Touchdown").gameObject;
			GameInfoUI          = transform.FindChildOnlyByName("GameInfo").gameObject;
			GameInfoTouchdownOverlay         = GameInfoUI.transform.FindChildOnlyByName("TouchdownOverlay").gameObject;
			GameInfoTouchdownOverlayText     = GameInfoUI.transform.FindChildOnlyByName("OverlayText").GetComponent<TMPro.TextMeshProUGUI>();
			PlayerTouchdownUI   = transform.FindChildOnlyByName("NewTouchdown").gameObject;
			PlayerTouchdownScoreText    = PlayerTouchdownUI.transform.FindChildOnlyByName("PlayerScoreText").GetComponent<TMPro.TextMeshProUGUI>();
			OpponentTouchdownScoreText  = PlayerTouchdownUI.transform.FindChildOnlyByName("OpponentScoreText").GetComponent<TMPro.TextMeshProUGUI>();
			TouchdownScoreText  = PlayerTouchdownUI.transform.FindChildOnlyByName("TouchdownText").GetComponent<TMPro.TextMeshProUGUI>();
			YardsIndicator      = transform.FindChildOnlyByName("YardsIndicator").gameObject;

			// Skill Game UI
			SkillGameUI         = transform.FindChildOnlyByName("SkillGame").gameObject;

			// Pause UI
			PauseButton         = transform.FindChildOnlyByName("PauseButton").gameObject;
			PauseMenu           = transform.FindChildOnlyByName("PauseMenu").gameObject;
			// FindChild takes a path from PauseMenu, unlike the by-name lookups above.
			PauseOptions        = PauseMenu.transform.FindChild("TitleBoard/PauseOptions").gameObject;
			PauseQuitOptions    = PauseMenu.transform.FindChild("TitleBoard/QuitOptions").gameObject;

			GameTypeText        = GameInfoUI.transform.FindChildOnlyByName("GameTypeText").GetComponent<TMPro.TextMeshProUGUI>();
			PeriodText          = GameInfoUI.transform.FindChildOnlyByName("PeriodText").GetComponent<TMPro.TextMeshProUGUI>();
			PlayerScoreText     = GameInfoUI.transform.FindChildOnlyByName("LeftScoreText").GetComponent<TMPro.TextMeshProUGUI>();
			OpponentScoreText   = GameInfoUI.transform.FindChildOnlyByName("RightScoreText").GetComponent<TMPro.TextMeshProUGUI>();
			PlayerBallArrow     = GameInfoUI.transform.FindChildOnlyByName("PlayerBallArrow").GetComponent<Image>();
			OpponentBallArrow   = GameInfoUI.transform.FindChildOnlyByName("OpponentBallArrow").GetComponent<Image>();
			PlayerBall          = GameInfoUI.transform.FindChildOnlyByName("PlayerBall").gameObject;
			OpponentBall        = GameInfoUI.transform.FindChildOnlyByName("OpponentBall").gameObject;
			GameBall            = GameInfoUI.transform.FindChildOnlyByName("GameBall").gameObject;
			CurrentMomentPog    = GameInfoUI.transform.FindChildOnlyByName("pog_under").gameObject;

			// This collects pog1, pog2 and so on in order until the first missing index. A gap in
			// the numbering cuts off every pog after it.
			int pogIndex = 1;
			StringBuilder sb = new StringBuilder(10);
			while(true)
			{
				sb.Append("pog");
				sb.Append(pogIndex);

				Transform momentPog = GameInfoUI.transform.FindChildOnlyByName(sb.ToString());
				if (momentPog == null)
				{
					break;
				}
				MomentPogs.Add(momentPog.gameObject);
				pogIndex += 1;
				// The builder is cleared only on success. On the break it still holds the last
				// missing name, which is never used again.
				sb.Clear();
			}

			TutorialPraiseText      = (TutorialControls.gameObject.transform.FindChildOnlyByName("PraiseText")).GetComponent<TMPro.TextMeshProUGUI>();
			TutorialInstructionText = (TutorialControls.gameObject.transform.FindChildOnlyByName("InstructionText")).GetComponent<TMPro.TextMeshProUGUI>();
			TutorialPracticeButton  = (TutorialControls.gameObject.transform.FindChildOnlyByName("PracticeButton")).gameObject;
			ContinueButton          = (TutorialControls.gameObject.transform.FindChildOnlyByName("ContinueButton")).gameObject;
			ContinueCenterButton    = (TutorialControls.gameObject.transform.FindChildOnlyByName("ContinueButtonCenter")).gameObject;
			ContinueText            = (TutorialControls.gameObject.transform.FindChildOnlyByName("ContinueText")).GetComponent<TMPro.TextMeshProUGUI>();

			// Wire back button callback
			BackButtonListener    bbl = GetComponent<BackButtonListener>();
			// Back presses go to OnBackButtonPressed. The listener only becomes active once the
			// tutorial dialog registers it with BackButtonManager.
			bbl.OnPressCallback = OnBackButtonPressed;
		}
		
		/// <summary>
		/// Called right before update on the first game frame
		/// </summary>
		protected void Start()
		{
		}
		
		/// <summary>
		/// Called every frame by unity to update game logic
		/// </summary>
		protected void Update()
		{
		}

		#endregion
		#region Other Public Function Declarations

		/// <summary>
		/// Clears interactivity animations
		/// </summary>
		public void ClearAnimations()
		{
			// The second call resets layer 2 (the touchdown banner). Layers 1, 3 and 4 are not
			// reset here.
			AnimatorComp.Play("idle");
			AnimatorComp.Play("idle", 2);
			BasicScore.SetActive(false);
			PlayerTouchdownUI.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
		}

		/// <summary>
		/// Clears any feedback on the game info.
		/// </summary>
		public void ClearOverlay()
		{
			GameInfoTouchdownOverlay.GetComponent<CanvasGroup>().alpha = 0.0f;
			mCurrentFeedback = string.Empty;
			PlayerBallArrow.enabled = false;
			OpponentBallArrow.enabled = false;
		}

		public void RunFieldGoalInto(System.Action UIFinishedCB)
		{
			AnimatorComp.Play("fieldgoal_intro");
			FieldGoalIntoFinished = UIFinishedCB;
		}

		protected void FieldGoalIntroFinishedEvent()
		{
			// The callback runs once and is then dropped, so a repeated animation event does not
			// call it twice.
			if (FieldGoalIntoFinished != null)
			{
				FieldGoalIntoFinished();
			}
			FieldGoalIntoFinished = null;
		}

		public void RunFieldGoalOutro()
		{
			AnimatorComp.Play("fieldgoal_outro");
		}

		/// <summary>
		/// Runs the field goal score animation
		/// </summary>
		/// <param name="moment">The moment in which the field goal was scored</param>
		public void RunFieldGoalScoreEvent(SportsData.MatchFlowData.Moment moment)
		{
			// The moment and the scorer are kept in Animator parameters so that animation event
			// handlers (UpdateScoreOnGameInfo, TouchdownScoreUpdateEvent, ShowHideTouchdownText)
			// can read them back later.
			AnimatorComp.SetInteger("MomentID", (int)moment);
			// A field goal is always treated as a player score.
			AnimatorComp.SetBool("PlayerTouchdown", true);
			AnimatorComp.Play("gameinfo_score", 1);
			GameInfoTouchdownOverlay.GetComponent<CanvasGroup>().alpha = 1.0f;
			GameInfoTouchdownOverlayText.SetText(I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_FEEDBACK_FIELDGOALGOOD"));
			TouchdownScoreText.SetText(I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_FEEDBACK_FIELDGOALGOOD"));
		}

		public void ShowSkillGameUI(int score = 0)
		{
			mSkillGameScore = score;
			// Layer 4 carries the skill game star animations. Playing the no-stars state resets
			// any stars from earlier.
			AnimatorComp.Play("skillgame_nostars", 4);
			UpdateSkillGameScore();
			SkillGameUI.SetActive(true);
		}

		public void HideSkillGameUI()
		{
			SkillGameUI.SetActive(false);
		}

		public void SetNewSkillGameScore(int newScore, int diff)
		{
			mSkillGameScore = newScore;
			SkillGameScoreAdd.SetText("+" + diff.ToString());
			AnimatorComp.Play("skillgame_addscore");
		}

		public void UpdateSkillGameScore()
		{
			AnimatorComp.Play("skillgame_scoreupdate", 0);
			SkillGameScore.SetText(mSkillGameScore.ToString());
		}

		public void UpdateSkillGameTopScore(int newTopScore)
		{
			SkillGameTopScore.SetText(newTopScore.ToString());
		}

		public void UpdateSkillGameAttemptLabel(string attemptString)
		{
			SkillGameAttemptLabel.SetText(attemptString);
		}

		public void PopSkillGameStar(int star)
		{
			AnimatorComp.Play("skillgame_star" + star, 4);
		}

		public void SetPaused(bool isPaused)
		{
			PauseMenu.SetActive(isPaused);
			PauseOptions.SetActive(isPaused);
			// Opening the menu shows the pause options and hides the quit options. Closing it
			// leaves the quit options active, but under an inactive PauseMenu.
			PauseQuitOptions.SetActive(!isPaused);
		}

		public void ShowQuitOptions(bool show)
		{
			PauseOptions.SetActive(!show);
			PauseQuitOptions.SetActive(show);
		}
		
		public void SetPauseButtonVisible(bool show)
		{
			PauseButton.SetActive(show);
		}

		public void SetPauseButtonInteractable(bool interactable)
		{
			PauseButton.GetComponent<Button>().interactable = interactable;
		}
		
		public bool IsPauseButtonInteractable()
		{
			// The button counts as usable only if it is both interactable and active.
			return (PauseButton.GetComponent<Button>().interactable && GetPauseButtonVisible());
		}
			
		public bool GetPauseButtonVisible()
		{
			return PauseButton.activeSelf;
		}
		
		/// <summary>
		/// Runs the touchdown animation
		/// </summary>
		/// <param name="playerScored">Was this a touchdown for the player?</param>
		public void RunTouchdownEvent(SportsData.MatchFlowData.Moment moment, bool playerScored)
		{
			AnimatorComp.SetInteger("MomentID", (int)moment);
			AnimatorComp.SetBool("PlayerTouchdown", playerScored);
			GameInfoTouchdownOverlayText.SetText(I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_FEEDBACK_TOUCHDOWN"));
			TouchdownScoreText.SetText(I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_FEEDBACK_TOUCHDOWN"));
			// The banner first shows the score before the moment. TouchdownScoreUpdateEvent later
			// replaces it with the after-moment value.
			PlayerTouchdownScoreText.SetText(m_iPlayerScore.ToString());
			OpponentTouchdownScoreText.SetText(m_iOpponentScore.ToString());

			// if the player scored a touchdown
			if (playerScored)
			{
				PlayerTouchdownUI.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
				AnimatorComp.Play("touchdown_banner_show");
				AnimatorComp.Play("gameinfo_score", 1);
				AudioController.Play("AnnouncerTDOff");
				GameInfoTouchdownOverlay.GetComponent<CanvasGroup>().alpha = 1.0f;
			}
			else	// the player was scored on
			{
				AnimatorComp.Play("gameinfo_score", 1);
				GameInfoTouchdownOverlay.GetComponent<CanvasGroup>().alpha = 1.0f;
				AudioController.Play("AnnouncerTDDef");
			}
		}
		
		public void UpdateScoreOnGameInfo()
		{
			// This reads back the scorer that RunTouchdownEvent or RunFieldGoalScoreEvent stored
			// in the Animator.
			bool playerScored = AnimatorComp.GetBool("PlayerTouchdown");
			SportsData.MatchFlowData.Moment momentType = (SportsData.MatchFlowData.Moment)AnimatorComp.GetInteger("MomentID");

			if (playerScored)
			{
				if (PlayerScoreText != null)
				{
					PlayerScoreText.SetText(m_iPlayerScoreAfterMoment.ToString());
				}
			}
			else if (OpponentScoreText != null)
			{
				OpponentScoreText.SetText(m_iOpponentScoreAfterMoment.ToString());
			}
		}

		/// <summary>
		/// Called at the moment intercators change scores. At this point the background gets grayed out and the
		/// LED strips are changed to the score color
		/// </summary>
		public void TouchdownScoreUpdateEvent()
		{
			// This runs from an animation event, and it uses the after-moment scores that
			// UpdateScore computed earlier.
			bool playerScored = AnimatorComp.GetBool("PlayerTouchdown");
			SportsData.MatchFlowData.Moment momentType = (SportsData.MatchFlowData.Moment)AnimatorComp.GetInteger("MomentID");
			if (playerScored)
			{
				LeftScoreText.SetText(m_iPlayerScoreAfterMoment.ToString());
				PlayerTouchdownScoreText.SetText(m_iPlayerScoreAfterMoment.ToString());
				if (PlayerScoreText != null)
				{
					PlayerScoreText.SetText(m_iPlayerScoreAfterMoment.ToString());
				}

				// Layer 3 holds the game info score pulse and layer 2 holds the banner, so both
				// play without cutting each other off.
				AnimatorComp.Play("gameinfo_player_score", 3);
				AnimatorComp.Play("touchdown_banner_score_player", 2);
			}
			else
			{
				RightScoreText.SetText(m_iOpponentScoreAfterMoment.ToString());
				OpponentTouchdownScoreText.SetText(m_iOpponentScoreAfterMoment.ToString());
				if (OpponentScoreText != null)
				{
					OpponentScoreText.SetText(m_iOpponentScoreAfterMoment.ToString());
				}

				AnimatorComp.Play("gameinfo_opponent_score", 3);
				AnimatorComp.Play("touchdown_banner_score_opponent", 2);
			}
		}

		/// <summary>
		/// Reset touchdown animator and deactivate it from view.
		/// Animator stops at state idle.
		/// </summary>
		public void HideTouchdownEvent()
		{
			AnimatorComp.Play("idle");
			BasicScore.SetActive(false);
		}

		/// <summary>
		/// Set whether the touchdown text card is active or not
		/// </summary>
		public void ShowHideTouchdownText()
		{
			bool playerScored = AnimatorComp.GetBool("PlayerTouchdown");
			if (playerScored)
			{
				BG_Touchdown.SetActive(true);
			}
			else
			{
				BG_Touchdown.SetActive(false);
			}
		}

		/// <summary>
		/// Update the score data using current score and score after moment data from MatchFlow.
		/// This lets us know what the score will be after calling PressPlayButton on MatchFlow.
		/// </summary>
		/// <param name="playerScore"></param>
		/// <param name="opponentScore"></param>
		public void UpdateScore(int playerScore, int opponentScore, SportsData.MatchFlowData.Moment moment, int basePlayerScore, int baseOpponentScore)
		{
			// The current score is stored separately from the after-moment score, so the banner
			// can animate from one to the other.
			m_iPlayerScore = playerScore;
			m_iOpponentScore = opponentScore;

			int playerScoreToAdd = basePlayerScore;
			// When the GameStateManager is up, the MatchFlow points replace the base values passed
			// in. Otherwise the base values are used, for example when there is no match flow.
			if (Manager<GameStateManager>.Initialized == true)
			{
				MatchFlowData matchFlowData = MatchFlowBehaviour.GetMatchFlowData();
				playerScoreToAdd = matchFlowData.GetScore(moment, true);
			}
				
			m_iPlayerScoreAfterMoment = m_iPlayerScore + playerScoreToAdd;

			int presScore = baseOpponentScore;
			if (Manager<GameStateManager>.Initialized == true)
			{
				MatchFlowData matchFlowData = MatchFlowBehaviour.GetMatchFlowData();
				// The opponent value from MatchFlow is taken as an absolute value, so a negative
				// opponent score there still adds points. For example, -7 on a 14 makes 21.
				presScore = Mathf.Abs(matchFlowData.GetScore(moment, false));
			}
				
			m_iOpponentScoreAfterMoment = m_iOpponentScore + presScore;
		}

		/// <summary>
		/// Update the data for the number of yards indicated on the yards indicator.
		/// Colors it based on the difficulty given
		/// </summary>
		/// <param name="yardsLeft">number of yards left</param>
		/// <param name="difficulty">difficulty</param>
		public void UpdateYards(int yardsLeft, DifficultyLevel difficulty, bool inTutorial)
		{
			m_iYardsLeft = yardsLeft;
			Color baseYardsColor = GenericYardsColor;
			// Pro, AllPro and tutorial use the "easy" color and College or SemiPro use the "hard"
			// color. Any other level uses the generic color.
			if (difficulty == DifficultyLevel.Pro || difficulty == DifficultyLevel.AllPro || inTutorial == true)
			{
				baseYardsColor = EasyYardsColor;
			}
			else if (difficulty == DifficultyLevel.College || difficulty == DifficultyLevel.SemiPro)
			{
				baseYardsColor = HardYardsColor;
			}

			// make sure the images in the yards indicator are colored properly
			List<Image> yardsImages = new List<Image>();
			// This passes true, so inactive children are also tinted and are already correct when
			// shown.
			YardsIndicator.GetComponentsInChildren<Image>(true, yardsImages);
			for (int i = 0; i < yardsImages.Count; i++)
			{
				Color baseColAndAlpha;
				Image curYardsImage = yardsImages[i];
				// The first color seen for each image is cached as its base. Tints always multiply
				// that base rather than the last tinted color, so repeated calls do not darken the
				// image further.
				if (baseColors.ContainsKey(curYardsImage.gameObject) == false)
				{
					baseColors.Add(curYardsImage.gameObject, curYardsImage.color);
					baseColAndAlpha = curYardsImage.color;
				}
				else
				{
					baseColAndAlpha = baseColors[curYardsImage.gameObject];
				}
				// Color multiplication works per channel, alpha included. For example, base white
				// (1,1,1,1) times EasyYardsColor gives the easy color at full alpha.
				yardsImages[i].color = baseColAndAlpha * baseYardsColor;
			}
		}

		/// <summary>
		/// Update the wind data stored in interactivity
		/// </summary>
		/// <param name="windForce">wind force as recorded in MatchFlow</param>
		public void UpdateWind(int windForce)
		{
			m_iWindForce = windForce;
		}


		/// <summary>
		/// Update the Yards and Wind indicators with new text for number of yards left and
		/// the wind force.
		/// </summary>
		public void UpdateYardsAndWindUI()
		{
			Debug.Assert(YardsIndicatorText != null, "Yards indicator not set in interactivity canvas! Set in Unity Inspector!");
			Debug.Assert(WindIndicatorText != null, "Wind indicator not set in interactivity canvas! Set in Unity Inspector!");

			YardsIndicatorText.SetText(m_iYardsLeft.ToString());
			WindIndicatorText.SetText(m_iWindForce.ToString());
		}

		/// <summary>
		/// Presents game info top bar
		/// </summary>
		public void ShowGameInfo(SportsData.MatchFlowData.Moment moment, int momentSeconds, int momentIndex, int numMoments, int numOvertimeMoments)
		{
			CanvasGroup cg = GameInfoUI.GetComponent<CanvasGroup>();
			// The alpha is set to 1 directly here. GameInfoFaded may still be true, so the
			// FadeInGameInfo call below can still run and fade in from 0.
			cg.alpha = 1.0f;
			GameInfoTouchdownOverlay.GetComponent<CanvasGroup>().alpha = 0.0f;
			LogoShield.UpdateShields();

			// update order of get components here
			if (GameTypeText == null)
			{
				GameTypeText        = GameInfoUI.transform.FindChildOnlyByName("GameTypeText").GetComponent<TMPro.TextMeshProUGUI>();
				PeriodText          = GameInfoUI.transform.FindChildOnlyByName("PeriodText").GetComponent<TMPro.TextMeshProUGUI>();
				PlayerScoreText     = GameInfoUI.transform.FindChildOnlyByName("LeftScoreText").GetComponent<TMPro.TextMeshProUGUI>();
				OpponentScoreText   = GameInfoUI.transform.FindChildOnlyByName("RightScoreText").GetComponent<TMPro.TextMeshProUGUI>();
			}

			PlayerScoreText.SetText(m_iPlayerScore.ToString());
			OpponentScoreText.SetText(m_iOpponentScore.ToString());
			GameTypeText.SetText(CardSelectMoment.GetMomentCalloutText(moment, false));
			PeriodText.SetText(MatchFlowUIBehaviourUtil.GetTimeTextForMoment(momentSeconds).Replace(' ', '\n'));
			FadeInGameInfo(0.3f);
			SetupPogs(momentIndex, numMoments, numOvertimeMoments);
		}

		/// <summary>
		/// Show the feedback text on the game info area
		/// </summary>
		public void ShowFeedbackOnGameInfo(string feedbackStr)
		{
			// The text is set only when it changes. ClearOverlay empties mCurrentFeedback so the
			// same feedback can be shown again.
			if (mCurrentFeedback != feedbackStr)
			{
				GameTypeText.SetText(feedbackStr);
				mCurrentFeedback = feedbackStr;
			}
		}

		/// <summary>
		/// Fades in the game info area (time, down, and score)
		/// </summary>
		/// <param name="fadeTime">time to fade in</param>
		public void FadeInGameInfo(float fadeTime)
		{
			// A fade only starts from the opposite settled state and when no other fade is
			// running. A call made during a fade is dropped, not queued.
			if (bFadingGameInfo == false && GameInfoFaded == true)
			{
				CanvasGroup cg = GameInfoUI.GetComponent<CanvasGroup>();
				bFadingGameInfo = true;
				StartCoroutine(FadeCanvasGroup(cg, false, fadeTime, FadeComplete));
			}
		}
		
		/// <summary>
		/// Fades out the game info area (time, down, and score)
		/// </summary>
		/// <param name="fadeTime">the time to fade out</param>
		public void FadeOutGameInfo(float fadeTime)
		{
			if (bFadingGameInfo == false && GameInfoFaded == false)
			{
				CanvasGroup cg = GameInfoUI.GetComponent<CanvasGroup>();
				bFadingGameInfo = true;
				StartCoroutine(FadeCanvasGroup(cg, true, fadeTime, FadeComplete));
			}
		}

		/// <summary>
		/// Called when the game info UI is finished fading in or out
		/// </summary>
		/// <param name="fadedOut">was the game info UI fading out?</param>
		public void FadeComplete(bool fadedOut)
		{
			// This clears the in-progress flag so the next FadeIn or FadeOut call is accepted, and
			// records the final state.
			bFadingGameInfo = false;
			GameInfoFaded = fadedOut;

			if (fadedOut)
			{
				// Once the game info is hidden, layer 1 (where gameinfo_score plays) goes back to
				// idle, so the score animation does not replay on the next show.
				AnimatorComp.Play("idle", 1);
			}
		}

		// Fade in/out the given canvas group.
		IEnumerator FadeCanvasGroup(CanvasGroup group, bool fadeout, float fadeTime, System.Action<bool> func = null)
		{
			float timeStart = Time.realtimeSinceStartup;
			float timeDiff = 0.0f;
			// This uses real time, so the fade still runs while the game time scale is 0, such as
			// when paused. At the last frame timeDiff can pass fadeTime, and Lerp clamps the
			// factor to 1, so the alpha ends at exactly 0 or 1.
			while (timeDiff < fadeTime)
			{
				timeDiff = Time.realtimeSinceStartup - timeStart;
				// If fadeTime is 0 the loop body never runs. The alpha is then left unchanged and
				// only the callback fires.
				float factor = timeDiff / fadeTime;
				group.alpha = Mathf.Lerp(fadeout == true ? 1.0f : 0.0f, fadeout == false ? 1.0f : 0.0f, factor);
				yield return null;
			}

			// The callback gets the fade direction. FadeComplete uses it to record whether the
			// game info ended up hidden.
			if (func != null)
			{
				func(fadeout);
			}
		}
		
		/// <summary>
		/// Clears the interactive tutorial dialog, allowing it to be shown again.
		/// </summary>
		public void ClearInteractiveTutorialDialog()
		{
			// This does not unregister the back button listener, and a running fade coroutine can
			// still change this alpha afterwards.
			TutorialControls.alpha = 0.0f;
			shouldTutorialContinue = false;
			mInteractiveTutorialUp = false;
		}
		
		/// <summary>
		/// Called when back button is pressed during interactivity tutorial
		/// </summary>
		/// <returns></returns>
		bool OnBackButtonPressed()
		{
			bool consumed = false;

			// The back button acts like the visible tutorial button: Practice when practice is
			// allowed, otherwise the centered Continue. If neither is active, the press is not
			// consumed.
			if (TutorialPracticeButton.activeSelf)
			{
				TutorialPracticeButton.GetComponent<Button>().onClick.Invoke();
				consumed = true;
			}
			else if (ContinueCenterButton.activeSelf)
			{
				ContinueCenterButton.GetComponent<Button>().onClick.Invoke();
				consumed = true;
			}

			return consumed;
		}

		/// <summary>
		/// Shows the dialog box for the interactive tutorial with passed information.
		/// </summary>
		/// <param name="praiseText">the praise to give the player, ie "Great Job!"</param>
		/// <param name="instructions">Instructions to show in the interactive tutorial</param>
		/// <param name="allowPractice">do we allow practice? determines the continue/Practice button</param>
		public void ShowInteractiveTutorialDialog(string praiseText, string instructions, string continueText, bool allowPractice)
		{
			// The button layout: with practice allowed, Practice and Continue are shown side by
			// side. Otherwise only the centered Continue is shown.
			mInteractiveTutorialUp = true;
			StartCoroutine(FadeCanvasGroup(TutorialControls, false, 0.8f));
			if (allowPractice)
			{
				TutorialPracticeButton.SetActive(true);
				ContinueButton.SetActive(true);
				ContinueCenterButton.SetActive(false);
			}
			else
			{
				TutorialPracticeButton.SetActive(false);
				ContinueButton.SetActive(false);
				ContinueCenterButton.SetActive(true);
			}

			// All three arguments are I2 term keys, not display text. They are translated here.
			ContinueText.text = I2.Loc.LocalizationManager.GetTermTranslation(continueText);
			TutorialPraiseText.text = I2.Loc.LocalizationManager.GetTermTranslation(praiseText);
			TutorialInstructionText.text = I2.Loc.LocalizationManager.GetTermTranslation(instructions);

			// Wire the tutorial popup to the back button
			if (BackButtonManager.Instance != null)
			{
				BackButtonListener    bbl = GetComponent<BackButtonListener>();
				BackButtonManager.Instance.RegisterListener(bbl);
			}
		}

		void TutorialFadeComplete(bool fadedOut)
		{
			// Forces a full 0 at the end of the fade-out, whatever alpha the coroutine reached.
			TutorialControls.alpha = 0.0f;
		}

		/// <summary>
		/// Called when the practice button within the tutorial is pressed, hides the dialog
		/// </summary>
		public void HideInteractiveTutorialDialog()
		{
			// shouldTutorialContinue blocks a second hide, so the listener is unregistered and the
			// fade started only once per dialog. ClearInteractiveTutorialDialog resets it.
			if (!shouldTutorialContinue)
			{
				if (BackButtonManager.Instance != null)
				{
					BackButtonListener    bbl = GetComponent<BackButtonListener>();
					BackButtonManager.Instance.UnregisterListener(bbl);
				}
				StartCoroutine(FadeCanvasGroup(TutorialControls, true, 0.3f, TutorialFadeComplete));
				shouldTutorialContinue = true;
			}
		}
		
		/// <summary>
		/// Is the dialog for the interactive tutorial currently set as active.
		/// </summary>
		public bool IsTutorialDialogActive()
		{
			return mInteractiveTutorialUp;
		}
		
		/// <summary>
		/// Check if the interactive tutorial should actually continue after the user has 
		/// pressed continue
		/// </summary>
		public bool InteractiveTutorialShouldContinue()
		{
			return shouldTutorialContinue;
		}

		/// <summary>
		/// Marks the game ticker presentation as running.
		/// </summary>
		/// <param name="isPlayerBall">Whether it is the player's ball</param>
		public void PresentGameTicker(bool isPlayerBall)
		{
			// Only the flag is set. isPlayerBall is not read.
			gameTickerPresentationRunning = true;
		}
		
		/// <summary>
		/// Returns true once the game ticker presentation has been started
		/// </summary>
		public bool IsGameTickerPresenting()
		{
			return gameTickerPresentationRunning;
		}

		public void FadeInBall()
		{
			StartCoroutine(FadeCanvasGroup(GameBall.GetComponent<CanvasGroup>(), false, 0.3f));
		}

		public void FadeOutBall()
		{
			StartCoroutine(FadeCanvasGroup(GameBall.GetComponent<CanvasGroup>(), true, 0.3f));
		}

		public Coroutine MoveBallToSide(bool playerBall)
		{
			// Only the arrow on the side receiving the ball stays visible. ClearOverlay hides both
			// again.
			PlayerBallArrow.enabled = playerBall;
			OpponentBallArrow.enabled = !playerBall;
			return StartCoroutine(_MoveBallToSide(playerBall));
		}

		IEnumerator _MoveBallToSide(bool playerBall)
		{
			// Move it quickly
			float startTime = Time.realtimeSinceStartup;
			float startX = 0.0f;
			float endX = playerBall ? PlayerBall.transform.localPosition.x : OpponentBall.transform.localPosition.x;

			while (true)
			{
				// Lerp clamps its factor to 1, so curX becomes exactly endX once 0.7 s of real
				// time has passed, and the loop ends then. The ball always starts from x = 0, not
				// from its current position.
				float curX = Mathf.Lerp(startX, endX, (Time.realtimeSinceStartup - startTime) / 0.7f);
				GameBall.transform.localPosition = new Vector3(curX, GameBall.transform.localPosition.y, GameBall.transform.localPosition.z);
				if (curX == endX)
				{
					break;
				}

				yield return null;
			}
		}

		/// <summary>
		/// Starts the period score presentation by fading the game ticker timer.
		/// </summary>
		public Coroutine PresentPeriod()
		{
			// The ball is put back at x = 0 first. _MoveBallToSide always lerps from 0, so this
			// keeps the next move from jumping.
			GameBall.transform.localPosition = new Vector3(0.0f, GameBall.transform.localPosition.y, GameBall.transform.localPosition.z);
			return StartCoroutine(ExtensionMethods.Play(GameInfoUI.GetComponent<Animation>(), "game_info_period_in", false));
		}

		public void SetupPogs(int curMoment, int numMoments, int numOvertimeMoments)
		{
			// During regulation (curMoment < numMoments) only the regulation pogs are laid out.
			// From the first overtime moment on, the overtime pogs are added. For example, with 4
			// regulation and 2 overtime moments, curMoment 2 shows 4 pogs and curMoment 4 shows 6.
			int numExtraMoments = numMoments + numOvertimeMoments;
			if (curMoment < numMoments)
			{
				numExtraMoments = numMoments;
			}
			// MomentPogs[0] is read below, so there must be at least one pog named "pog1" under
			// GameInfo.
			Debug.Assert(numExtraMoments <= MomentPogs.Count, "Not enough pogs in the game ticker!");

			RectTransform rt = MomentPogs[0].transform.parent.RectTransform();
			float width = rt.rect.width;
			// The width is split into n + 1 gaps so the pogs sit evenly with a gap at each end.
			// For example, a width of 500 with 4 pogs gives a spacing of 100 and x positions 100,
			// 200, 300 and 400.
			float paddingBetween = width / (numExtraMoments + 1); // we want 1 padding space at each end
			for (int i = 0; i < MomentPogs.Count; i++)
			{
				GameObject curPog = MomentPogs[i];
				if (i >= numExtraMoments)
				{
					curPog.SetActive(false);
					continue;
				}

				curPog.SetActive(true);
				Vector3 curPos = curPog.RectTransform().anchoredPosition;
				((RectTransform)MomentPogs[i].RectTransform()).anchoredPosition = new Vector3(paddingBetween * (i + 1), curPos.y, curPos.z);

				Image curPogImg = curPog.GetComponent<Image>();
				// Each pog's first child is its "ON" overlay image. Past pogs hide it, while the
				// current and future pogs show it in yellow or black.
				Image curPogImg_ON = curPog.transform.GetChild(0).GetComponent<Image>();

				if (i == curMoment)
				{
					curPogImg.color = Color.black;
					// The underlay marker follows the current moment's pog. If curMoment is out of
					// range, the marker stays where it was.
					CurrentMomentPog.RectTransform().anchoredPosition = new Vector3(paddingBetween * (i + 1), curPos.y, curPos.z);
					curPogImg_ON.enabled = true;
					curPogImg_ON.color = PogYellow;
				}
				else if (i < curMoment)
				{
					curPogImg.color = PogBlue;
					curPogImg_ON.enabled = false;
				}
				else
				{
					curPogImg.color = Color.white;
					curPogImg_ON.enabled = true;
					curPogImg_ON.color = Color.black;
				}
			}
		}
		#endregion
		#region Utility Function Declarations
		#endregion
		#region Variable Declarations

		#endregion
	} // InteractivityCanvas
} // Interactivity
