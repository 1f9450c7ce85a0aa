/*
 * Runs the catch or pass-defense tutorial overlay for a PassReceivingGameScript, and each reset of
 * that script re-subscribes it to the target-visible and tap-complete events. When the target
 * appears, it stores the callback that gives control back, plays the intro, sets localized text
 * chosen by offense or defense, and shows a target mask sized to the target. Update keeps that
 * mask over the target and ties the shot mask's alpha to the intro or outro time. A completed tap
 * starts the outro, and TutorialOutroFinished hides everything and unsubscribes.
 */
using UnityEngine;
using TMPro;
using I2.Loc;
using System;

namespace Interactivity
{
	public class CatchTutorialBehaviour : MonoBehaviour
	{
		public TextMeshProUGUI TutorialText1;
		public TextMeshProUGUI TutorialText2;

		private enum TutorialState
		{
			None,
			Intro,
			Outro,
		}

		[SerializeField]
		private PassReceivingGameScript GameScript;

		[SerializeField]
		private GameObject TutorialRoot;
		/// <summary>
		/// Set in Awake by child name under TutorialRoot, so these stay null until Awake has run.
		/// </summary>
		private Camera TutorialCamera;
		private GameObject TutorialMask;
		private GameObject TargetMask;

		private string sTutorialIntro = "catchtutorial_intro";
		private string sTutorialOutro = "catchtutorial_outro";
		private int TutorialNumAttempts = 0;
		private string sMaskColorName = "_TintColor";
		private Animation mTutorialAnim;
		private Action ReturnControl;
		/// <summary>
		/// Starts as None, which makes Tutorial_End ignore taps until Tutorial_Begin has moved it
		/// to Intro.
		/// </summary>
		private TutorialState mState;

		void Awake()
		{
			GameScript.OnReset += TutorialSetup;

			TutorialCamera = TutorialRoot.transform.FindChildOnlyByName("TutorialCamera").gameObject.GetComponent<Camera>();
			TutorialCamera.enabled = false;
			TutorialMask = TutorialRoot.transform.FindChildOnlyByName("Shot Mask").gameObject;
			TargetMask = TutorialRoot.transform.FindChildOnlyByName("TargetMask").gameObject;

			mTutorialAnim = TutorialRoot.GetComponent<Animation>();

			SetMeshObjectAlpha(0);

			CanvasGroup canvasGroup = TutorialRoot.transform.FindChildOnlyByName("TutorialCanvas").gameObject.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0;

		}

		/// <summary>
		/// Removing before adding keeps one subscription per handler however often OnReset fires,
		/// since removing an absent handler does nothing.
		/// </summary>
		protected void TutorialSetup()
		{
			TutorialUnregister();
			TutorialRegister();
		}

		private void TutorialRegister()
		{
			GameScript.OnTapComplete += Tutorial_End;
			GameScript.OnTargetVisible += Tutorial_Begin;
		}
		private void TutorialUnregister()
		{
			GameScript.OnTapComplete -= Tutorial_End;
			GameScript.OnTargetVisible -= Tutorial_Begin;
		}

		protected bool OnCanFail()
		{
			return false;
		}

		protected bool OnShouldPauseTillKick()
		{
			return true;
		}

		protected bool OnIsSwipeAcceptable(bool predictedResult)
		{
			return predictedResult;
		}

		protected void Tutorial_Begin(Action onComplete, float targetScale)
		{
			ReturnControl = onComplete;
			mState = TutorialState.Intro;
			mTutorialAnim.Play(sTutorialIntro);
			SetMeshObjectAlpha(0);

			TutorialNumAttempts++;

			if (GameScript.IsOffensiveGame) //offense 
			{
				TutorialText1.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_CATCH_TITLE");
				TutorialText2.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_CATCH_INFO");
			}
			else //defense update
			{
				TutorialText1.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_PASS_DEFENSE_TITLE");
				TutorialText2.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_PASS_DEFENSE_INFO");

			}


			TargetMask.SetActive(true);
			// Only x and z follow the target scale while y stays flat, so targetScale 2 gives a
			// mask of 2 by 0.1 by 2.
			TargetMask.transform.localScale = new Vector3(targetScale,0.1f,targetScale);

			TutorialMask.SetActive(true);
			TutorialCamera.enabled = true;
		}
		public void TutorialIntroFinished()
		{
			// Control goes back to the game before the mask reaches full strength, and the Outro
			// state keeps Update tracking the target until the outro ends.
			ReturnControl();
			SetMeshObjectAlpha(1);
			mState = TutorialState.Outro;
		}
		
		protected void Update()
		{
			
            if (mState == TutorialState.Intro || mState == TutorialState.Outro)
            {
                Camera xCamera = GameScript.GetInteractivityCamera();
                GameObject TargetObject = GameScript.GetTarget();
                // Runs before the switch so the mask follows the target through both animations,
                // mapping the target's position as seen by the interactivity camera into the
                // tutorial camera's world.
                TargetMask.transform.position = Util.TranslateCamera1WorldPosToCamera2WorldPos(xCamera, TargetObject.transform.position, TutorialCamera, TargetMask.transform.position);
            }
            
			switch (mState)
			{
				case TutorialState.Intro:
					{
						if (mTutorialAnim.IsPlaying(sTutorialIntro))
						{
							float normTime = mTutorialAnim[sTutorialIntro].normalizedTime;
							SetMeshObjectAlpha(normTime);
						}
					}
					break;
				case TutorialState.Outro:
					{
						if (mTutorialAnim.IsPlaying(sTutorialOutro))
						{
							// Alpha falls as the outro plays: normalized time 0.25 gives 0.75,
							// which the mask receives halved as 0.375.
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

			// The mask is capped at half opacity, so alpha 1 becomes 0.5.
			SetMaterialAlpha(TutorialMask, sMaskColorName, alpha / 2.0f);

		}

		private void SetMaterialAlpha(GameObject obj, string colorName, float alpha)
		{
			// Color is a struct, so the edited copy must be written back with SetColor.
			Color col = obj.GetComponent<MeshRenderer>().material.GetColor(colorName);
			col.a = alpha;
			obj.GetComponent<MeshRenderer>().material.SetColor(colorName, col);
		}

		protected void Tutorial_End()
		{
			if (mState != TutorialState.None)
			{
				mState = TutorialState.Outro;
				mTutorialAnim.Play(sTutorialOutro);
			}
		}

		public void TutorialOutroFinished()
		{
			SetMeshObjectAlpha(0);
			TutorialUnregister();
			mState = TutorialState.None;
			TutorialCamera.enabled = false;
			SetMeshObjectAlpha(0);

			CanvasGroup canvasGroup = TutorialRoot.transform.FindChildOnlyByName("TutorialCanvas").gameObject.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0;
		}
		protected void UpdateTutorialText(string text)
		{
		}

	}
}
