/*
 * Runs a one-time tutorial overlay for a pass-knockdown swipe minigame, with an arrow, masks and
 * localized text drawn through a separate tutorial camera. Awake caches the overlay's child
 * objects by name, hides them and hooks the game's reset event. Each reset re-subscribes
 * Tutorial_Begin to target visibility and Tutorial_End to swipe completion. The shared mState
 * field (None, Intro, Outro) decides what Update does each frame: fade the arrow in during the
 * intro, then fill the arrow as the input moves toward the target. The public
 * TutorialIntroFinished and TutorialOutroFinished advance the sequence, and the outro handler
 * unhooks every event so the tutorial does not start again.
 */
using System;
using SportsData;
using UnityEngine;

namespace Interactivity
{
    public class PassKnockdownTutorialBehaviour : MonoBehaviour
    {
        protected Vector3 v3TutorialSwipeStart;
        protected Vector3 v3TutorialSwipeEnd;
        /// <summary>
        /// Incremented once per Tutorial_Begin call.
        /// </summary>
        private int TutorialNumAttempts;
        [SerializeField]
        private PassKnockdownGameScript GameScript;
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
        private GameObject TutorialBallMask;
        private GameObject TutorialArrowMask;
        public TMPro.TextMeshProUGUI TutorialText1;
        public TMPro.TextMeshProUGUI TutorialText2;
        public TMPro.TextMeshProUGUI TutorialText3;
        private Animation mTutorialAnim;
        /// <summary>
        /// Clip names passed to Play, IsPlaying and the Animation indexer, so each must match a
        /// clip on the root's Animation.
        /// </summary>
        private string sTutorialIntro = "savetutorial_intro";
        private string sTutorialMain = "savetutorial";
        private string sTutorialOutro = "savetutorial_outro";
        /// <summary>
        /// Shader colour property whose alpha channel SetMaterialAlpha rewrites.
        /// </summary>
        private string sArrowColorName = "_TintColor";
        private string sMaskColorName = "_TintColor";
        /// <summary>
        /// Continuation supplied by OnTargetVisible; TutorialIntroFinished invokes it so the game
        /// resumes after the intro.
        /// </summary>
        private Action ReturnControl;
        private PassKnockdownTutorialBehaviour.TutorialState mState = PassKnockdownTutorialBehaviour.TutorialState.None;
        private InteractiveTutorialData mMomentOverrides;

        private void Awake()
        {
            // This is the only place TutorialSetup is subscribed to OnReset, so each reset re-arms
            // the tutorial until TutorialOutroFinished removes it.
            GameScript.OnReset += TutorialSetup;

            TutorialCamera = TutorialRoot.transform.FindChildOnlyByName("TutorialCamera").gameObject.GetComponent<Camera>();
            TutorialCamera.enabled = false;

            Transform arrow = TutorialRoot.transform.FindChildOnlyByName("locator_SaveArrow");
            ArrowHead = arrow.FindChildOnlyByName("Line_Arrow").gameObject;
            ArrowDashedLine = arrow.FindChildOnlyByName("Line_Dashed").gameObject;
            ArrowSolidLine = arrow.FindChildOnlyByName("Line_Solid").gameObject;

            Transform arrowShadow = TutorialRoot.transform.FindChildOnlyByName("locator_SaveArrow_Shadow");
            ArrowShadowHead = arrowShadow.FindChildOnlyByName("Line_Arrow_Shadow").gameObject;
            ArrowShadowDashedLine = arrowShadow.FindChildOnlyByName("Line_Dashed_Shadow").gameObject;
            ArrowShadowSolidLine = arrowShadow.FindChildOnlyByName("Line_Solid_Shadow").gameObject;

            TutorialMask = TutorialRoot.transform.FindChildOnlyByName("Save Mask").gameObject;
            TutorialBallMask = TutorialRoot.transform.FindChildOnlyByName("BallMask").gameObject;
            TutorialArrowMask = TutorialRoot.transform.FindChildOnlyByName("ArrowMask").gameObject;

            mTutorialAnim = TutorialRoot.GetComponent<Animation>();

            // Overlay starts fully transparent, with arrow, mask and text hidden, until the
            // tutorial begins.
            SetMeshObjectAlpha(0);
            CanvasGroup text = TutorialRoot.transform.FindChildOnlyByName("TutorialCanvas").gameObject.GetComponent<CanvasGroup>();
            text.alpha = 0;
        }

        protected void TutorialSetup()
        {
            // Unsubscribing first stops repeated resets from stacking duplicate handlers; removing
            // a delegate that was never added does nothing in C#.
            TutorialUnregister();
            TutorialRegister();
        }

        private void TutorialRegister()
        {
            GameScript.OnTargetVisible += Tutorial_Begin;
            GameScript.OnSwipeComplete += Tutorial_End;
        }

        private void TutorialUnregister()
        {
            GameScript.OnTargetVisible -= Tutorial_Begin;
            GameScript.OnSwipeComplete -= Tutorial_End;
        }

        protected bool OnIsSwipeAcceptable(BallSwipeDirection predictedResult)
        {
            // Accepts a swipe only while the tutorial is running and the predicted direction is
            // LowLeft; in None every swipe is refused.
            return (mState != TutorialState.None && predictedResult == BallSwipeDirection.LowLeft);
        }

        protected void Tutorial_Begin(Action onComplete)
        {
            ReturnControl = onComplete;

            mState = PassKnockdownTutorialBehaviour.TutorialState.Intro;
            mTutorialAnim.Play(sTutorialIntro);
            // Starts at zero; Update then raises alpha with the intro clip's progress.
            SetMeshObjectAlpha(0.0f);

            TutorialNumAttempts += 1;
            
            TutorialText2.text = I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_PASS_KNOCKDOWN_TITLE", false);
            TutorialText3.text = I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_PASS_KNOCKDOWN_INFO", false);
            TutorialText1.text = I2.Loc.LocalizationManager.GetTermTranslation("Interactivity/INTERACTIVITY_TUT_PASS_KNOCKDOWN_INFO2", false);

            TutorialBallMask.SetActive(true);
            TutorialArrowMask.SetActive(true);

            TutorialCamera.enabled = true;
        }

        public void TutorialIntroFinished()
        {
            // Switches to the main clip at full opacity and moves to Outro, which makes Update
            // start filling the arrow from the player's input before control returns to the game.
            SetMeshObjectAlpha(1.0f);
            mTutorialAnim.animation.Play(sTutorialMain);
            
            mState = TutorialState.Outro;
            ReturnControl();
        }

        public void Tutorial_SwipeBegin()
        {
        }

        protected void Update()
        {
            if(mState == TutorialState.Intro || mState == TutorialState.Outro)
            {
                // Each frame the ball mask is moved to the ball's spot as seen by the scene
                // camera, mapped into the tutorial camera's space.
                GameObject ball = Ball.GetInstance();
                Camera sceneCamera = GameScript.GetInteractivityCamera();

                TutorialBallMask.transform.position = Util.TranslateCamera1WorldPosToCamera2WorldPos(sceneCamera, ball.transform.position, TutorialCamera, TutorialBallMask.transform.position);
            }

            switch (mState)
            {
                case TutorialState.Intro:
                    if (mTutorialAnim.IsPlaying(sTutorialIntro))
                    {
                        // normalizedTime runs 0 to 1 over the clip; halfway through, the arrow
                        // alpha is 0.5 and the mask alpha is 0.25.
                        float normTime = mTutorialAnim[sTutorialIntro].normalizedTime;
                        SetMeshObjectAlpha(normTime);
                    }
                    break;
                case TutorialState.Outro:
                    if (Util.CanGetInputPosition())
                    {
                        // Only the first target is used for the arrow path.
                        Vector3 targetPosition = GameScript.GetTargets()[0].transform.position;
                        Vector3 ballPosition = GameScript.Player.transform.position;
                        Camera sceneCamera = GameScript.GetInteractivityCamera();

                        Vector3 screenBallPos = sceneCamera.WorldToScreenPoint(ballPosition);
                        Vector3 screenTargetPos = sceneCamera.WorldToScreenPoint(targetPosition);
                        Vector3 curInputPosition = Util.GetInputPosition();

                        // Projects the input onto the ball-to-target screen vector. With the ball
                        // at (100,100), the target at (300,100) and the input at (250,150), the
                        // path length is 200 and the projection is 150, so the ratio is 0.75 and
                        // the fill is 75. Input behind the ball clamps to 0, and input past the
                        // target clamps to 1.
                        Vector3 path = screenTargetPos - screenBallPos;
                        Vector3 input = curInputPosition - screenBallPos;

                        float pathMag = path.magnitude;
                        float fPathMag = Vector3.Dot(input, path.normalized);

                        float tutRatio = Mathf.Clamp(fPathMag / pathMag, 0.0f, 1.0f);

                        ArrowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", tutRatio * 100.0f);
                        ArrowShadowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", tutRatio * 100.0f);
                    }

                    if (mTutorialAnim.IsPlaying(sTutorialOutro))
                    {
                        // Reversing the clip's progress fades the arrow out as the outro plays.
                        float normTime = 1.0f - mTutorialAnim[sTutorialOutro].normalizedTime;
                        SetMeshObjectAlpha(normTime);
                    }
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

            // The mask gets half of the arrow's alpha, so it peaks at 0.5.
            SetMaterialAlpha(TutorialMask, sMaskColorName, alpha / 2);
        }

        private void SetMaterialAlpha(GameObject obj, string colorName, float alpha)
        {
            // Reads the colour, changes only alpha and writes it back, so the tint's RGB stays as
            // authored; Renderer.material gives this renderer its own material instance.
            Color col = obj.GetComponent<MeshRenderer>().material.GetColor(colorName);
            col.a = alpha;
            obj.GetComponent<MeshRenderer>().material.SetColor(colorName, col);
        }

        protected void Tutorial_End(BallSwipeDirection swipeDir)
        {
            // Swipe completions while the tutorial is inactive are ignored; otherwise the outro
            // clip starts and Update fades the arrow out.
            if (mState != PassKnockdownTutorialBehaviour.TutorialState.None)
            {
                mState = PassKnockdownTutorialBehaviour.TutorialState.Outro;
                mTutorialAnim.Play(sTutorialOutro);
            }
        }

        public void TutorialOutroFinished()
        {
            SetMeshObjectAlpha(0.0f);
            // Hides the text canvas again, matching the hidden state set in Awake.
            CanvasGroup text = TutorialRoot.transform.FindChildOnlyByName("TutorialCanvas").gameObject.GetComponent<CanvasGroup>();
            text.alpha = 0;

            TutorialUnregister();
            // Dropping the reset handler as well means later resets no longer re-arm the tutorial.
            GameScript.OnReset -= TutorialSetup;

            TutorialBallMask.SetActive(false);
            TutorialArrowMask.SetActive(false);

            TutorialCamera.enabled = false;
            mState = PassKnockdownTutorialBehaviour.TutorialState.None;

            // Clears the fill so the arrow would start empty if shown again.
            ArrowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", 0);
            ArrowShadowSolidLine.GetComponent<MeshRenderer>().material.SetFloat("_FillAmount", 0);
        }

        /// <summary>
        /// None means the tutorial is inactive. Intro covers the fade-in clip. Outro covers both
        /// the main clip, while input drives the fill, and the closing fade.
        /// </summary>
        private enum TutorialState
        {
            None,
            Intro,
            Outro,
        };
    }
}
