/*
 * Drives the field goal tutorial overlay for a FieldGoalGameScript, with its scene references set
 * in the inspector. Each game reset re-subscribes handlers for swing bar visible, swing bar missed
 * and tap complete. Showing the swing bar stores the control callback, sets localized text, hides
 * the hint, enables the tutorial camera and plays the intro, during which Update raises the
 * background mask's alpha with the animation time. A missed swing reveals the hint. A completed
 * tap plays the outro, and TutorialOutroFinished then hides the canvas and unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

namespace Interactivity
{
	public class FieldGoalTutorialBehaviour : MonoBehaviour
	{
        enum TutorialState
		{
			None,
			Intro,
			WaitForSwingBar,
			WaitForTap,
			Outro,
		}

		[SerializeField]
		private FieldGoalGameScript GameScript;

		[SerializeField]
		private GameObject TutorialRoot;
		[SerializeField]
		private Camera TutorialCamera;
		[SerializeField]
		private GameObject SwingBarMask;
        [SerializeField]
        private TextMeshProUGUI TutorialActionText;
		[SerializeField]
		private TextMeshProUGUI TutorialInfoText;
		[SerializeField]
		private TextMeshProUGUI TutorialHintText;
		[SerializeField]
		private CanvasGroup TutorialCanvas;
        [SerializeField]
        private CanvasGroup TutorialTextChangeCanvas;

		private string sTutorialIntro = "fieldgoaltutorial_intro";
		private string sTutorialOutro = "fieldgoaltutorial_outro";
		private string sMaskColorName = "_TintColor";
		private Animation mTutorialAnim;
		private TutorialState mState;


		[SerializeField]
		private GameObject BackgroundMask;

		[SerializeField]
		private RectTransform SwingBarTransform;

        /// <summary>
        /// Seconds counted in WaitForSwingBar: the text fades out after fade_to_next_time, stays
        /// hidden for hold_fade_time, then fades back in over fade_time.
        /// </summary>
        private float timeTillStep2 = 0;
        private float fade_to_next_time = 2.8f;
        private float fade_time = 0.4f;
        private float hold_fade_time = 0.3f;

		/// <summary>
		/// Stored in Tutorial_Begin and invoked when the intro finishes or when the timed text fade
		/// completes.
		/// </summary>
		System.Action controlReturnCB;

		#region Tutorial Controls

		void Awake ()
		{
            GameScript.OnReset += TutorialSetup;


			TutorialCamera.enabled = false;
			mTutorialAnim = TutorialRoot.GetComponent<Animation>();
			SetMeshObjectAlpha(0);
            TutorialCanvas.alpha = 0;
        }

        /// <summary>
        /// Removing before adding keeps one subscription per handler however often OnReset fires,
        /// since removing an absent handler does nothing.
        /// </summary>
        void TutorialSetup()
		{
			TutorialUnregister();
			TutorialRegister();
		}

		private void TutorialRegister()
		{
			GameScript.OnTapComplete += Tutorial_End;
			GameScript.OnSwingBarVisible += Tutorial_Begin;
			GameScript.OnSwingBarMissed += OnTapMissed;
		}
		private void TutorialUnregister()
		{
			GameScript.OnTapComplete -= Tutorial_End;
			GameScript.OnSwingBarVisible -= Tutorial_Begin;
			GameScript.OnSwingBarMissed -= OnTapMissed;
		}

		void Tutorial_Begin(System.Action controlReturnCB)
		{
			this.controlReturnCB = controlReturnCB;
            timeTillStep2 = 0;
            // The hint starts both transparent and disabled, and OnTapMissed is the only place
            // here that shows it again.
            TutorialHintText.faceColor = new Color32(255, 255, 255, 0); //make the hint text invisible
			TutorialHintText.enabled = false;
			SetMeshObjectAlpha(0);

			TutorialActionText.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_FIELDGOAL_TITLE2");
			TutorialInfoText.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_FIELDGOAL_INFO2");

			Camera xCamera = GameScript.GetInteractivityCamera();
			SwingBarMask.SetActive(true);
			
			TutorialCamera.enabled = true;

            mState = TutorialState.Intro;
			mTutorialAnim.Play(sTutorialIntro);
		}

		void TutorialIntroFinished()
		{
			Debug.Log("TutorialIntro finished", "FieldGoalTutorial");
			SetMeshObjectAlpha(1);

			// WaitForSwingBar holds only while controlReturnCB runs, and the method ends in
			// WaitForTap, where Update does nothing and the stage-two text is set directly.
			mState = TutorialState.WaitForSwingBar;
			controlReturnCB.Invoke();
			mState = TutorialState.WaitForTap;
			       
            TutorialShowStage2();
		}

		void OnTapMissed()
		{
			TutorialHintText.enabled = true;
			TutorialHintText.faceColor = new Color32(255, 255, 255, 255);
		}

        private void TutorialShowStage2()
        {
            TutorialActionText.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_FIELDGOAL_TITLE2");
            TutorialInfoText.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_FIELDGOAL_INFO2");
        }

		void Update()
		{
			switch (mState)
			{
				case TutorialState.Intro:
					{
						if (mTutorialAnim.IsPlaying(sTutorialIntro))
						{
							float normTime = mTutorialAnim[sTutorialIntro].normalizedTime;
							SetMeshObjectAlpha(normTime);
						}
						else
						{
							Debug.Log("We're in the intro state, but not playing any animation... maybe possible for 1 or 2 frames but wouldn't expect it", "FieldGoalTutorial");
						}
						break;
					}

                case TutorialState.WaitForSwingBar:
                    // With 2.8, 0.4 and 0.3 this is 3.5 seconds: fade out from 2.8 to 3.2, hold at
                    // zero until 3.5, then fade in.
                    float TotalFadedTime = fade_to_next_time + fade_time + hold_fade_time;

                    // Unscaled time keeps the sequence running even when the game's time scale is
                    // zero.
                    timeTillStep2 += Time.unscaledDeltaTime;
                    if (timeTillStep2 > fade_to_next_time)
                    {
                        if (timeTillStep2 < (fade_to_next_time + fade_time))
                        {//fade out
                                // At 3.0 seconds this gives Lerp(1, 0, 0.5), which is 0.5.
                                float alpha = Mathf.Lerp(1f, 0f, (timeTillStep2 - fade_to_next_time) / fade_time);
                                TutorialTextChangeCanvas.alpha = alpha;
                        } else if(timeTillStep2 > TotalFadedTime)
                        { //fade in
                            TutorialShowStage2();
                            float fadeAlpha = Mathf.Lerp(0f, 1f, (timeTillStep2 - TotalFadedTime) / fade_time);
                            TutorialTextChangeCanvas.alpha = fadeAlpha;
                            // Mathf.Lerp clamps its factor at 1, so alpha reaches exactly 1 once
                            // 0.4 seconds have passed after 3.5, for example at 3.9, and only then
                            // is control returned and the state changed.
                            if (TutorialTextChangeCanvas.alpha == 1)
                            {
                                controlReturnCB.Invoke();
                                mState = TutorialState.WaitForTap;
                            }
                        } else
                        { // hold
                            TutorialShowStage2();
                            TutorialTextChangeCanvas.alpha = 0f;
                        }
                    
                    }
                     
                    break;
                case TutorialState.WaitForTap:
                    break;
				case TutorialState.Outro:
					{
						if (mTutorialAnim.IsPlaying(sTutorialOutro))
						{
							float normTime = 1.0f - mTutorialAnim[sTutorialOutro].normalizedTime;
							SetMeshObjectAlpha(normTime);
						}
					}
					break;
				default:
					break;
			}
		}

		private void SetMeshObjectAlpha(float alpha)
		{

			// The background mask is capped at half opacity, so alpha 1 gives 0.5.
			SetMaterialAlpha(BackgroundMask, sMaskColorName, alpha / 2.0f);

		}

		private void SetMaterialAlpha(GameObject obj, string colorName, float alpha)
		{
			// Color is a struct, so the edited copy must be written back with SetColor.
			Color col = obj.GetComponent<MeshRenderer>().material.GetColor(colorName);
			col.a = alpha;
			obj.GetComponent<MeshRenderer>().material.SetColor(colorName, col);
		}

		private void Tutorial_End()
		{
            // Ignores tap completions when no tutorial is running.
            if (mState != TutorialState.None)
			{
                mState = TutorialState.Outro;
				mTutorialAnim.Play(sTutorialOutro);
				// The swing bar mask disappears as soon as the outro starts, not when it ends.
				SwingBarMask.SetActive(false);
			}
		}

		void TutorialOutroFinished()
		{
            SetMeshObjectAlpha(0);
			TutorialCanvas.alpha = 0;
			SwingBarMask.SetActive(false);
			TutorialUnregister();
			TutorialCamera.enabled = false;

            mState = TutorialState.None;
		}

		#endregion Tutorial Controls
	}
}
