/*
 * Runs an older field goal tutorial built from arrow meshes, a save mask and a ball mask, all
 * found by child name under TutorialRoot in Awake. Tutorial_Begin stores the control callback,
 * sets localized text, places the ball mask over the ball and plays the intro.
 * TutorialIntroFinished then returns control and starts the main animation in WaitForSwipe. Update
 * fades the arrows and mask in with the intro and out with the outro, and drops SwipeUpdating back
 * to WaitForSwipe when no input position is available. Tutorial_End starts the outro, and
 * TutorialOutroFinished tears the tutorial down unless tutorials are forced.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using System;

namespace Interactivity
{
	public class OldFieldGoalTutorialBehaviour : MonoBehaviour
	{
		protected Vector3 v3TutorialSwipeStart;
		protected Vector3 v3TutorialSwipeEnd;

		private enum TutorialState
		{
			None,
			Intro,
			WaitForSwipe,
			SwipeUpdating,
			FinishedSwipe,
			Outro,
		}

		[SerializeField]
		private FieldGoalGameScript GameScript;

		[SerializeField]
		private GameObject TutorialRoot;
		private Camera TutorialCamera;

		private GameObject ArrowHead;
		private GameObject ArrowDashedLine;
		private GameObject ArrowSolidLine;

		private GameObject ArrowShadowHead;
		private GameObject ArrowShadowDashedLine;
		private GameObject ArrowShadowSolidLine;

		private GameObject TutorialMask;
		private GameObject ArrowMask;
		private GameObject TutorialBallMask;


		

		public TextMeshProUGUI TutorialText2;
		public TextMeshProUGUI TutorialText3;

		private string sTutorialIntro = "fieldgoaltutorial_intro";
		private string sTutorialMain = "fieldgoaltutorial";
		private string sTutorialOutro = "fieldgoaltutorial_outro";
		private int TutorialNumAttempts = 0;
		private string sArrowColorName = "_TintColor";
		private string sMaskColorName = "_TintColor";
		private Animation mTutorialAnim;
		private Action ReturnControl;
		private TutorialState mState;

		void Awake()
		{
			GameScript.OnReset += TutorialSetup;

			TutorialCamera = TutorialRoot.transform.FindChildOnlyByName("TutorialCamera").gameObject.GetComponent<Camera>();
			TutorialCamera.enabled = false;


			// The arrow and its shadow each have a head, a dashed line and a solid line, and
			// SetMeshObjectAlpha fades all six together.
			Transform arrowSave = TutorialRoot.transform.FindChildOnlyByName("locator_SaveArrow");
			ArrowHead = arrowSave.FindChildOnlyByName("Line_Arrow").gameObject;
			ArrowDashedLine = arrowSave.FindChildOnlyByName("Line_Dashed").gameObject;
			ArrowSolidLine = arrowSave.FindChildOnlyByName("Line_Solid").gameObject;

			Transform shadow = TutorialRoot.transform.FindChildOnlyByName("locator_SaveArrow_Shadow");
			ArrowShadowHead = shadow.FindChildOnlyByName("Line_Arrow_Shadow").gameObject;
			ArrowShadowDashedLine = shadow.FindChildOnlyByName("Line_Dashed_Shadow").gameObject;
			ArrowShadowSolidLine = shadow.FindChildOnlyByName("Line_Solid_Shadow").gameObject;
			
			TutorialMask = TutorialRoot.transform.FindChildOnlyByName("Save Mask").gameObject;
			ArrowMask = TutorialRoot.transform.FindChildOnlyByName("ArrowMask").gameObject;
			TutorialBallMask = TutorialRoot.transform.FindChildOnlyByName("BallMask").gameObject;

			mTutorialAnim = TutorialRoot.GetComponent<Animation>();


			

			SetMeshObjectAlpha(0);

			CanvasGroup canvasGroup = TutorialRoot.transform.FindChildOnlyByName("TutorialCanvas").gameObject.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0;


		}


		protected void TutorialSetup()
		{
			TutorialUnregister();
			TutorialRegister();
		}

		


		private void TutorialRegister()
		{
		}
		private void TutorialUnregister()
		{
		}

		
		
		protected bool OnCanFail()
		{
			return false;
		}

		protected bool OnShouldPauseTillKick()
		{
			return true;
		}

		/// <summary>
		/// Passes the predicted swipe result through unchanged, while the two methods above give
		/// the fixed answers false and true.
		/// </summary>
		protected bool OnIsSwipeAcceptable(bool predictedResult)
		{
			return predictedResult;
		}

		protected void Tutorial_Begin(Action onComplete)
		{
			ReturnControl = onComplete;
			mState = TutorialState.Intro;
			mTutorialAnim.Play(sTutorialIntro);
            SetMeshObjectAlpha(0);

            TutorialNumAttempts++;

            TutorialText2.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_FIELDGOAL_TITLE");
            TutorialText3.text = LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_FIELDGOAL_INFO");

			Camera xCamera = GameScript.GetInteractivityCamera();
			ArrowMask.SetActive(true);

			GameObject Ball = Interactivity.Ball.GetInstance();
			// Placed only once here, from the ball's position as seen by the interactivity camera
			// mapped into the tutorial camera, so the mask does not follow the ball afterwards.
			TutorialBallMask.transform.position = Util.TranslateCamera1WorldPosToCamera2WorldPos(xCamera, Ball.transform.position, TutorialCamera, TutorialBallMask.transform.position);

			TutorialBallMask.SetActive(true);
            TutorialMask.SetActive(true);
			TutorialCamera.enabled = true;

		}

		public void TutorialIntroFinished()
		{
			// ReturnControl is assigned only in Tutorial_Begin, so that call has to come first.
			ReturnControl();
            SetMeshObjectAlpha(1);
			// Update has no case for WaitForSwipe, so the meshes stay at full alpha while the main
			// animation plays.
			mState = TutorialState.WaitForSwipe;
			mTutorialAnim.Play(sTutorialMain);
		}


		/// <summary>
		/// Only changes the state; the target position and camera are not used.
		/// </summary>
		public void Tutorial_SwipeBegin(Vector3 targetPos, Camera camera)
		{
			mState = TutorialState.SwipeUpdating;
		}

		protected void Update()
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
					}
					break;
				case TutorialState.SwipeUpdating:
					// Stays in SwipeUpdating while an input position is available and returns to
					// WaitForSwipe as soon as none is.
					if (Util.CanGetInputPosition())
					{
					}
					else
					{
						mState = TutorialState.WaitForSwipe;
					}
					break;
				
				case TutorialState.Outro:
					{
						if (mTutorialAnim.IsPlaying(sTutorialOutro))
						{
							// Fades out with the outro: normalized time 0.4 gives 0.6 on the
							// arrows and 0.3 on the mask.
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
			SetMaterialAlpha(ArrowHead, sArrowColorName, alpha);
			SetMaterialAlpha(ArrowDashedLine, sArrowColorName, alpha);
			SetMaterialAlpha(ArrowSolidLine, sArrowColorName, alpha);

			SetMaterialAlpha(ArrowShadowHead, sArrowColorName, alpha);
			SetMaterialAlpha(ArrowShadowDashedLine, sArrowColorName, alpha);
			SetMaterialAlpha(ArrowShadowSolidLine, sArrowColorName, alpha);


			// The save mask gets half the arrow alpha, so full strength is 1 on the arrows and 0.5
			// on the mask.
			SetMaterialAlpha(TutorialMask, sMaskColorName, alpha / 2.0f);

		}

		private void SetMaterialAlpha(GameObject obj, string colorName, float alpha)
		{
			// Color is a struct, so the edited copy is written back with SetColor.
			Color col = obj.GetComponent<MeshRenderer>().material.GetColor(colorName);
			col.a = alpha;
			obj.GetComponent<MeshRenderer>().material.SetColor(colorName, col);
		}


		protected void Tutorial_End()
		{
			// Ignores calls when no tutorial is running.
			if (mState != TutorialState.None)
			{
				mState = TutorialState.Outro;
				mTutorialAnim.Play(sTutorialOutro);
			}
		}

		public void TutorialOutroFinished()
		{
			// With ForceTutorials set, none of this runs: the state stays Outro, the meshes keep
			// their alpha and TutorialSetup stays attached to OnReset.
			if (!InteractivityManager.Get().ForceTutorials)
			{
                SetMeshObjectAlpha(0);
                CanvasGroup canvasGroup = TutorialRoot.transform.FindChildOnlyByName("TutorialCanvas").gameObject.GetComponent<CanvasGroup>();
				canvasGroup.alpha = 0;

				ArrowMask.SetActive(false);
				TutorialBallMask.SetActive(false);
				TutorialRoot.gameObject.SetActive(false);

				TutorialUnregister();

				mState = TutorialState.None;

				ArrowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", 0);
				// Once this handler is removed, later resets no longer call TutorialSetup.
				GameScript.OnReset -= TutorialSetup;
			}
		}
	}
}
