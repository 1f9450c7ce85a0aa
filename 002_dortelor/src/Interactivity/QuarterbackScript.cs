/*
 * Turns a player's upward swipe from the ball into a quarterback pass. Update watches one held
 * touch or mouse button: a swipe begins near the ball, completes when it crosses a higher screen
 * line, and further dragging adjusts target and launch height until the throw animation's
 * launchMoment event hands the ball to Ball.PassTo and sets bBallLaunched, which stops input
 * handling. PassTo and FlubLaunch complete the swipe directly, and Reset re-arms the cycle.
 * SetCamera must run before SetInputEnabled or Update, which read the camera.
 */
using UnityEngine;

namespace Interactivity
{
	/// <summary>
	/// Quarterback script.
	/// </summary>
	public class QuarterbackScript : GameActorScript 
	{
		// Constants
		public bool DEBUG_SPEW = false;

		/// <summary>
		/// Minimum per-frame finger travel, as a fraction of screen height, for a swipe to start;
		/// on a 1000-pixel-high screen, 0.005 means more than 5 pixels.
		/// </summary>
		public float ballCrossThreshold = 0.005f;
		
		/// <summary>
		/// Share of the net's screen rectangle, in width and in height, that counts as on target in
		/// tutorial swipes.
		/// </summary>
		private static float TUT_VALID_RECT = 0.6f;
		
		public GameObject touchTrail = null;

        public GameObject maxHeightObject = null;
        public GameObject highHeightObject = null;
        public GameObject centreHeightObject = null;
		public GameObject bottomHeightObject = null;

		//  Tutorial things
		public GameObject TutorialCoachBox = null;
		public GameObject TutorialSwipeFinger = null;
		private bool	bSwiping = false;
		private Vector2 v2MainSwipeStart;
		private Vector2 v2MainSwipeFinish;
		private Vector3 v3PreBallWorldPosition;
		private Vector3 v3PostBallWorldPosition;
		private Vector3 v3PrevMousePosition;
		private float fSwipeStartTime    = -1.0f;
		/// <summary>
		/// Ball speed for passes; PassTo and SetLaunchSpeed replace it, and GetLaunchAngle reads
		/// it.
		/// </summary>
		private float fLaunchSpeed       = 30;
		
		/// <summary>
		/// Set once the ball leaves on a pass; it stops input handling in Update and blocks a
		/// second launchMoment pass until Reset.
		/// </summary>
		private bool bBallLaunched = false;
		
		//Swipe area finished
		private bool bMainSwipeComplete;
		
		// BALL LAUNCH
		private Vector3 v3LaunchDirection;
		/// <summary>
		/// Launch elevation in degrees, converted from the radians of GetLaunchAngle when a swipe
		/// is shaped or flubbed.
		/// </summary>
		private float   m_fLaunchAngleDeg;
		/// <summary>
		/// A 0 to 1 blend between the y of the bottom and max height objects, giving the height the
		/// pass aims at.
		/// </summary>
		private float   fLaunchHeightFactor;
		
		
		//  Tutorial things
		private bool bTutorialSwipe = false;
		private Vector3 v3TutorialSwipeStart2D = new Vector3(); 
		private Vector3 v3TutorialSwipeEnd2D = new Vector3();

		/// <summary>
		/// Screen positions of the max and bottom height objects, cached when input is enabled and
		/// used to turn finger height into fLaunchHeightFactor.
		/// </summary>
		private Vector3 v3MaxNetScreenPos;
		private Vector3 v3LowNetScreenPos;
		
		public event BallLaunchedEventHandler BallLaunchedEvent;
		public event BallThrownEventHandler BallThrownEvent;
		public event BallAboutToThrownEventHandler BallAboutToThrownEvent;
		public event SwipeStartedEventHandler SwipeStartedEvent;
		
		private Camera mInteractivityCamera;
		private Camera mOrthoCamera;

		private float fTimeElapsed = 0;
		protected override void Awake()
		{
			base.Awake();
		}

		// Use this for initialization
		void Start () 
		{
		}

        /// <summary>
        /// Starts the backpedal animation and stops any camera tracking; BallLaunched later
        /// restarts tracking on the ball.
        /// </summary>
        public override void Begin()
        {
            base.Begin();
		
            mAnimator.Play("Backpedal");
			
		    if(mInteractivityCamera != null)
            {
      			CameraTracking cameraTracking = mInteractivityCamera.GetComponent<CameraTracking>();
                if (cameraTracking)
                {
      	            cameraTracking.StopTracking();
                }
            }
        }
		
		/// <summary>
		/// Requires a child named OrthoCamera with a Camera; the ortho camera places the touch
		/// trail.
		/// </summary>
		public void SetCamera(Camera camera)
		{
			mInteractivityCamera = camera;		
			mOrthoCamera = camera.gameObject.transform.FindChild("OrthoCamera").GetComponent<Camera>();
		}

        public void StopToThrow() {
            mAnimator.Play("Throw_Windup");
        }

        public void StopToThrowNew()
        {
            mAnimator.SetTrigger("to_Next");
        }

		/// <summary>
		/// Drops the ball up and slightly back with force 5 and spins it, outside the pass path;
		/// bBallLaunched is left unchanged.
		/// </summary>
		public void EjectBall() {
			DetachBall( Vector3.up - transform.forward/4f,5 );
			GameObject ball = Ball.GetInstance();
			ball.rigidbody.AddTorque( 10000, 5000, 0 );
		}

		private void ResetTouch()
		{
			bSwiping = false;
			bMainSwipeComplete = false;
		}

		/// <summary>
		/// Re-arms a throw: clears the launch flag and touch state, and needs a BlendLookAt on the
		/// same object.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			
			bBallLaunched = false;
            BlendLookAt blendLookAt = GetComponent<BlendLookAt>();
            blendLookAt.Reset();
			ResetTouch();
		}
		
		/// <summary>
		/// Setting the flag here ends swipe handling in Update; the event gets the tilted launch
		/// direction and 0, and the camera starts following the ball.
		/// </summary>
		private void BallLaunched() 
		{
			bBallLaunched = true;

			if(BallLaunchedEvent != null)
				BallLaunchedEvent(v3LaunchDirection, 0);

	  		if(mInteractivityCamera != null)
	  		{
	  			CameraTracking cameraTracking = mInteractivityCamera.GetComponent<CameraTracking>();
				if(cameraTracking)
				{
					cameraTracking.StartTracking(Ball.GetInstance().transform, 1);
				}			
			}
		}

        public void EmoteResult(bool bSuccess)
        {
        }

		public void SetLaunchSpeed(float speed)
		{
			fLaunchSpeed = speed;
		}


		/// <summary>
		/// Returns a launch angle in radians, as callers convert with Rad2Deg, toward the ground
		/// point of highHeightObject, or one unit ahead if it is unset.
		/// </summary>
		private float GetLaunchAngle(float fHeightFactor)
		{
			Vector3 v3BallPosition  = Ball.GetInstance().transform.position;
			Vector3 v3TargetPositionFlat = transform.position + transform.forward;
			
			if(highHeightObject != null)
			{
				v3TargetPositionFlat = new Vector3( highHeightObject.transform.position.x, 
                                                     0.0f, 
                                                     highHeightObject.transform.position.z );
			}

			Vector3 v3BallPositionFlat = new Vector3(v3BallPosition.x, 0, v3BallPosition.z);
			float fDistance = (v3TargetPositionFlat - v3BallPositionFlat).magnitude;
			
			float fVertDistance = 0.0f;
			
			if(bottomHeightObject != null && maxHeightObject!= null)
			{
                // Target height is lerped by fHeightFactor and measured from the ball: bottom y 1,
                // max y 5, factor 0.5 and ball y 2 give 1.
                fVertDistance= Mathf.Lerp(bottomHeightObject.transform.position.y,maxHeightObject.transform.position.y,fHeightFactor) - v3BallPosition.y;
			}
            // Util.GetLaunchAngle is called with its flag false and true, and the smaller result
            // is kept.
            float fLaunchAngle = Util.GetLaunchAngle(fLaunchSpeed, fDistance, fVertDistance, false );
            float fLaunchAngle2 = Util.GetLaunchAngle(fLaunchSpeed, fDistance, fVertDistance, true);
            float fFinalLaunchAngle = Mathf.Min(fLaunchAngle, fLaunchAngle2);

            return fFinalLaunchAngle;
                       
		}

		public override void AnimEvent(string eventname)
		{
			// launchMoment is the release point in the throw animation; the bBallLaunched guard
			// makes it start at most one pass per Reset.
			if(eventname == "launchMoment")
			{
				if(!bBallLaunched)
				{
					DetachBall(Vector3.zero, 0);
					
					GameObject ball  = Ball.GetInstance();
					Rigidbody ballRigidbody = ball.rigidbody;
					
					v3LaunchDirection.Normalize();
					
					// Rotating about the horizontal axis perpendicular to the flat direction tilts
					// it by m_fLaunchAngleDeg in the vertical plane; only BallLaunchedEvent
					// receives the result, while PassTo aims at the raycast point.
					Vector3 v3Perpen = Vector3.Cross(v3LaunchDirection, Vector3.up);
					v3LaunchDirection = Quaternion.AngleAxis(m_fLaunchAngleDeg, v3Perpen) * v3LaunchDirection;
					
					Ball ballScript = ball.GetComponent<Ball>();
					ballScript.PassTo(v3PostBallWorldPosition, fLaunchSpeed);
					AudioController.Play("BallThrow");
					BallLaunched();

				}
			}
			if(eventname == "AboutToThrowBall")
			{	
				if (BallAboutToThrownEvent != null)
					BallAboutToThrownEvent();
			}
            // ThrowBall only detaches the ball and raises BallThrownEvent; it neither passes the
            // ball nor sets bBallLaunched.
            if (eventname == "ThrowBall")
            {
                AudioController.Play("BallThrow");
				DetachBall(Vector3.zero, 0);
                if (BallThrownEvent != null)
                    BallThrownEvent();
            }
			
		}
		
        /// <summary>
        /// Computer-driven pass: stores target and speed, advances the animation and marks the
        /// swipe complete so Update ignores new swipes. Returns flight time as horizontal distance
        /// over horizontal speed, treating the angle as radians: 20 units at speed 25 with cosine
        /// 0.8 gives 1 s.
        /// </summary>
        public float PassTo(Vector3 targetPos, float launchSpeed)
        {
            SetLaunchSpeed(launchSpeed);

			v3PostBallWorldPosition = targetPos;
			
			GameObject ball  = Ball.GetInstance();
		    Vector3 v3PassDistance = targetPos - ball.transform.position;
			v3PassDistance.y = 0.0f;
            float fDistance = v3PassDistance.magnitude;
            float fVertDistance = targetPos.y - ball.transform.position.y;
            float fLaunchAngle = Util.GetLowestLaunchAngle(launchSpeed,
                                                           fDistance,
                                                           fVertDistance);

            mAnimator.SetTrigger("to_Next");
			bMainSwipeComplete = true;

            float fpassDuration = fDistance / (launchSpeed * Mathf.Cos(fLaunchAngle));

            return fpassDuration;

        }

        /// <summary>
        /// Forces a pass for a missing or failed swipe with a random height factor, the given
        /// direction and SwipeStartedEvent false; does nothing once a swipe has completed.
        /// </summary>
        public void FlubLaunch(Vector3  direction)
        {        
            if(!bMainSwipeComplete)
            {
	     
        	    fLaunchHeightFactor = UnityEngine.Random.value;
				float fLaunchAngle = GetLaunchAngle(fLaunchHeightFactor);		
				Debug.Assert(fLaunchHeightFactor >= 0.0f &&  fLaunchHeightFactor <= 1.0f,
						"fLaunchHeightFactor: " + fLaunchHeightFactor);
				m_fLaunchAngleDeg = fLaunchAngle * Mathf.Rad2Deg;

                v3LaunchDirection = direction;

                MainSwipeComplete(false);
            }

       }

		/// <summary>
		/// The start point is the previous frame's position, the one that was below the start line,
		/// not the current touch.
		/// </summary>
		private void MainSwipeStart(Vector3 touchPosition)
		{
			bSwiping 			= true;
			v2MainSwipeStart 	= v3PrevMousePosition;
			fSwipeStartTime 	= Time.realtimeSinceStartup;
			v3PreBallWorldPosition = Ball.GetInstance().transform.position;
		}

		/// <summary>
		/// Advances the animator toward the throw and locks in the swipe; SwipeStartedEvent fires
		/// here, at completion, with whether the input was good.
		/// </summary>
		private void MainSwipeComplete(bool goodUserInput = true)
		{
			mAnimator.SetTrigger("to_Next");
			bMainSwipeComplete = true;

			if (SwipeStartedEvent != null)
				SwipeStartedEvent(goodUserInput);
			
			fTimeElapsed = 0;
		}
		
		void OnDrawGizmos()
		{ 		
		}

        /// <summary>
        /// Screen rectangle of the net's sphere collider bounds, seen through the interactivity
        /// camera.
        /// </summary>
        Rect GetTargetScreenspaceBoxRect()
        {
            GameObject net = NetTrigger.GetInstance();
            SphereCollider netCollider = net.GetComponent<SphereCollider>();
            
			return Util.ObjectBoundsAsScreenRect(netCollider.bounds, mInteractivityCamera);
		}

        bool IsInputWithinTarget(Vector3 inputPos)
        {
            Rect r = GetTargetScreenspaceBoxRect();

            // check to see if the final user pos is in the target

            float fWidth = r.width * TUT_VALID_RECT;
            float fHeight = r.height * TUT_VALID_RECT;

            // The inner rectangle keeps the same centre: a 200 by 100 rect centred at (500, 300)
            // gives 120 by 60, from (440, 270) to (560, 330).
            Rect inner = new Rect(  r.center.x - fWidth/2.0f,
                                    r.center.y - fHeight/2.0f,
                                    fWidth,
                                    fHeight);

            if (inner.Contains(inputPos))
                return true;

            return false;
        }


        // Update is called once per frame
        void Update()
        {
            // Input runs only while enabled, before launch and with a ball present; the debug
            // lines below draw the same thresholds that input uses.
            if (bInputEnabled && !bBallLaunched && Ball.GetInstance() != null)
            {
                #region SWIPE DEBUG
                Vector3 v3BallScreenPos = mInteractivityCamera.WorldToScreenPoint(Ball.GetInstance().transform.position);

                // The swipe start line sits 6% of screen height above the ball's screen y; the
                // main line below sits 20% above it.
                float fSwipeStartOffsetY = v3BallScreenPos.y + (Screen.height * 0.06f);
                Vector3 v3SwipeStartLeft = mInteractivityCamera.ScreenToWorldPoint(new Vector3(0, fSwipeStartOffsetY, 1.0f));

                Vector3 v3SwipeStartRight = mInteractivityCamera.ScreenToWorldPoint(new Vector3(Screen.width, fSwipeStartOffsetY, 1.0f));

                Debug.DrawLine(v3SwipeStartLeft, v3SwipeStartRight, Color.blue);
                

                float fSwipeMainOffsetY = v3BallScreenPos.y + (Screen.height * 0.20f);
                Vector3 v3SwipeMainLeft = mInteractivityCamera.ScreenToWorldPoint(new Vector3(0, fSwipeMainOffsetY, 1.0f));

                Vector3 v3SwipeMainRight = mInteractivityCamera.ScreenToWorldPoint(new Vector3(Screen.width, fSwipeMainOffsetY, 1.0f));

                Debug.DrawLine(v3SwipeMainLeft, v3SwipeMainRight, Color.yellow);


                // Swipes may start only within 5% of screen width left or right of the ball.
                float fSwipeOffsetRightX = v3BallScreenPos.x + (Screen.width * 0.05f);
                Vector3 v3SwipeOffsetRightX0 = mInteractivityCamera.ScreenToWorldPoint(new Vector3(fSwipeOffsetRightX, 0.0f, 1.0f));
                Vector3 v3SwipeOffsetRightX1 = mInteractivityCamera.ScreenToWorldPoint(new Vector3(fSwipeOffsetRightX, Screen.height, 1.0f));

                Debug.DrawLine(v3SwipeOffsetRightX0, v3SwipeOffsetRightX1, Color.blue);

                float fSwipeOffsetLeftX = v3BallScreenPos.x - (Screen.width * 0.05f);
                Vector3 v3SwipeOffsetLeftX0 = mInteractivityCamera.ScreenToWorldPoint(new Vector3(fSwipeOffsetLeftX, 0.0f, 1.0f));
                Vector3 v3SwipeOffsetLeftX1 = mInteractivityCamera.ScreenToWorldPoint(new Vector3(fSwipeOffsetLeftX, Screen.height, 1.0f));

                Debug.DrawLine(v3SwipeOffsetLeftX0, v3SwipeOffsetLeftX1, Color.blue);

                #endregion

                // Handle input
                bool bTouchOccured = Input.GetMouseButton(0);

                if (bTouchOccured)
                {
                    // The first touch is preferred over the mouse position when present; the held
                    // check itself uses mouse button 0.
                    Vector3 touchPos = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;

                    if (!bMainSwipeComplete)
                    {
                        if (!bSwiping)
                        {
                            // for pass swipe, only start within the central region of screen
                            // needed so as to prevent the catch swipe's start location from triggering the pass swipe.
                            // (this is because of the time it takes for the ball to travel and reach the receiver;
                            // so, when the receiver catches and dives, the user's swipe (which may have started a little too early)
                            // continues, and reaches the pass swipe threshold area)
                            if (   v3PrevMousePosition.y < fSwipeStartOffsetY
                                && touchPos.y > v3PrevMousePosition.y
                                && v3PrevMousePosition.x < fSwipeOffsetRightX
                                && v3PrevMousePosition.x > fSwipeOffsetLeftX)
                            {
                                // Travel is measured per frame and scaled by screen height, so a
                                // slow drag never starts a swipe, even inside the region.
                                Vector3 v3MouseDelta = touchPos - v3PrevMousePosition;
                                float fDistance = v3MouseDelta.magnitude / Screen.height;

                                if (v3MouseDelta.y > 0 && fDistance > ballCrossThreshold)
                                {
                                    MainSwipeStart(v3PrevMousePosition);

                                }
                            }
                        }
                        else
                        {
                            if (touchTrail != null)
                            {
                                Vector3 touchpos = touchPos;
                                // A z of 20 places the trail 20 units in front of the ortho
                                // camera.
                                touchpos.z = 20;
                                touchTrail.transform.position = mOrthoCamera.ScreenToWorldPoint(touchpos);
                            }

                            // only allow until a little beyond pass swipe threshold, after which a pass doesn't count
                            if (touchPos.y > fSwipeMainOffsetY)
                            {
                                bool isSwipeSuccess = true;

                                // In the tutorial, a swipe moving down or past the top or right
                                // edge of the net rectangle is dropped; one reaching the inner
                                // target completes; anything else keeps swiping and rechecks next
                                // frame.
                                if (bTutorialSwipe)
                                {
                                    isSwipeSuccess = false; // until the user has done the right thing

                                    Rect r = GetTargetScreenspaceBoxRect();

                                    // bad swipe - didn't traverse target
                                    if ( 
                                        touchPos.y < v3PrevMousePosition.y ||
                                        touchPos.y >= r.max.y ||
                                        touchPos.x >= r.max.x )
                                    {
                                        ResetTouch();
                                    }              
                                    else if (IsInputWithinTarget(touchPos))
                                    {                                         
                                    	isSwipeSuccess = true;
                                    }
                                }

                                v2MainSwipeFinish = touchPos;
                                Ray ray = mInteractivityCamera.ScreenPointToRay(v2MainSwipeFinish);
                                RaycastHit hitInfo;
                                // A raycast hit sets the pass target and a flat launch direction
                                // from where the ball was at swipe start; a miss keeps the
                                // previous ones.
                                if (Physics.Raycast(ray, out hitInfo))
                                {
                                    v3PostBallWorldPosition = hitInfo.point;
                                    v3LaunchDirection = v3PostBallWorldPosition - v3PreBallWorldPosition;
                                    v3LaunchDirection.y = 0.0f;
                                }
                                    
                                if (bTutorialSwipe)
                                {
                                    // Tutorial passes start at the bottom height, factor 0.
                                    fLaunchHeightFactor= 0f;

                                }

                                if (isSwipeSuccess)
                                {
                                    MainSwipeComplete(true);
                                }
                            }
                        }
                    }
                    else
                    {

                        // After completion, dragging keeps reshaping the pass until launchMoment;
                        // in the tutorial this happens only while the finger is on target.
                        if (!bTutorialSwipe  || IsInputWithinTarget(touchPos) )
                        {
                            Vector2 v2OriginalDelta = v2MainSwipeFinish - v2MainSwipeStart;
                            Vector2 v2FinalFingerPos = touchPos;
                            Vector2 v2FinalDelta = v2FinalFingerPos - v2MainSwipeStart;

                            Ray ray = mInteractivityCamera.ScreenPointToRay(v2FinalFingerPos);
                            RaycastHit hitInfo;
                            if (Physics.Raycast(ray, out hitInfo))
                            {
                                v3PostBallWorldPosition = hitInfo.point;
                                v3LaunchDirection = v3PostBallWorldPosition - v3PreBallWorldPosition;
                                v3LaunchDirection.y = 0.0f;
                            }

                            float fFinalLength = v2FinalDelta.magnitude;
                            float fOriginalLength = v2OriginalDelta.magnitude;

                            GameObject ball = Ball.GetInstance();
                            Vector3 v3BallToTarget = highHeightObject.transform.position - ball.transform.position;
                            v3BallToTarget.Normalize();

                            // Height changes only when the finger is farther from the swipe start
                            // than at completion. With low y 200 and max y 600, finger y 500 gives
                            // 0.75, and 700 clamps to 1.
                            if (fFinalLength > fOriginalLength)
                            {
                                fLaunchHeightFactor = (v2FinalFingerPos.y - v3LowNetScreenPos.y) / (v3MaxNetScreenPos.y - v3LowNetScreenPos.y);
                                fLaunchHeightFactor = Mathf.Clamp(fLaunchHeightFactor, 0.0f, 1f);
                                float fLaunchAngle = GetLaunchAngle(fLaunchHeightFactor);
                                Debug.Assert(fLaunchHeightFactor >= 0.0f && fLaunchHeightFactor <= 1.0f,
                                        "fLaunchHeightFactor: " + fLaunchHeightFactor);
                                m_fLaunchAngleDeg = fLaunchAngle * Mathf.Rad2Deg;

                                if(DEBUG_SPEW)
                                {
                                    Vector3 v3BallPosition =  ball.transform.position;
                                    Debug.DrawLine(v3BallPosition, v3BallPosition + v3BallToTarget * 30.0f, Color.yellow, 5f);
                                    Debug.DrawLine(v3BallPosition, v3BallPosition + new Vector3(v3BallToTarget.x, 
                                                                                                Util.Tuning.FootballPassingGame.LowHeightKick, 
                                                                                                v3BallToTarget.z) * 30.0f, 
                                                    Color.yellow, 5f);
                                }
                            }

                            if (touchTrail != null)
                            {
                                Vector3 touchpos = touchPos;
                                touchpos.z = 20;
                                touchTrail.transform.position = mOrthoCamera.ScreenToWorldPoint(touchpos);
                            }
                        }
                    }

                    v3PrevMousePosition = touchPos;
                }
                else
                {
                    // Parking the previous position at the top-right corner normally makes the
                    // start check fail on a touch's first frame, so a swipe needs two held frames
                    // starting below the start line.
                    bSwiping = false;
                    v3PrevMousePosition = new Vector3(Screen.width, Screen.height, 0);
                }
            }
        }
		
		/// <summary>
		/// Turns on tutorial checks for every later swipe; only this method sets the flag, so Reset
		/// does not clear it.
		/// </summary>
		public void TeachAndValidateSwipe(Vector3 ballPos, Vector3 targetPos)
		{
			bTutorialSwipe = true;
			
			v3TutorialSwipeStart2D = mInteractivityCamera.WorldToScreenPoint(ballPos);
			v3TutorialSwipeStart2D.z = 0;
			
			v3TutorialSwipeEnd2D = mInteractivityCamera.WorldToScreenPoint(targetPos);
			v3TutorialSwipeEnd2D.z = 0;

		}
		
		/// <summary>
		/// The net heights are cached for the camera as it is at enable time; SetCamera and both
		/// height objects must be set before enabling.
		/// </summary>
		public override void SetInputEnabled(bool inputEnabled)
		{
			base.SetInputEnabled(inputEnabled);
									
			if(bInputEnabled) 
			{
			 	v3MaxNetScreenPos = mInteractivityCamera.WorldToScreenPoint(maxHeightObject.transform.position);
			 	v3LowNetScreenPos = mInteractivityCamera.WorldToScreenPoint(bottomHeightObject.transform.position);
			}
		}
	}
} // namespace interact		
