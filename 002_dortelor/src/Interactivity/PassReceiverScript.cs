/*
 * Drives a pass receiver through a small state machine: assigning mAIState restarts the state
 * timer and picks the animation, Update applies per-state movement and timed ball drops, and Run
 * starts a run in a given direction. Passing two units beyond the opponent end zone line switches
 * to Touchdown, which half a second later raises the "touchdown" string event and releases the
 * ball.
 */
using UnityEngine;

namespace Interactivity 
{
	public class PassReceiverScript : GameActorScript 
	{
		public enum AIState
		{
			Idle,
			Running,
			Tackled,
			Fall,
			Touchdown,
			Count
		}

		public event GenericEventHandler GenericStringEvent;

		private float mRunSpeed = 1.0f;

		/// <summary>
		/// Seconds since mAIState was last assigned, even to the same value; the Fall and Touchdown
		/// timers in Update read it.
		/// </summary>
		private float fTimeInState = 0.0f;

		public AIState mAIState
		{
			set
			{
				_mAIState = value;
				fTimeInState = 0.0f;

				if (_mAIState == AIState.Fall)
				{
					AudioController.Play("Bodyfall_Opponent");
				}

				switch (_mAIState)
				{
				case AIState.Fall:
					mAnimator.SetTrigger("to_Fall");
					break;
				case AIState.Idle:
				case AIState.Tackled:
					mAnimator.Play("Idle");
					break;
				case AIState.Running:
					mAnimator.Play("Run", 0, Random.value);
					break;
				}
			}
			get
			{
				return _mAIState;
			}
		}

		private AIState _mAIState;

		// Use this for initialization
		void Start () 
		{
		}

		public override void Begin()
		{
			base.Begin();
			mAIState = AIState.Idle;
		}

		// Update is called once per frame
		void Update () 
		{
			fTimeInState += Time.deltaTime;
			Vector3 v3Forward = transform.forward;

			float fSpeed = 0.0f;
            Transform modelTransform = transform.GetChild(0);
            Vector3 v3ModelLocalPos = new Vector3(0, 0, 0);
            Vector3 v3ModelRotation = Vector3.zero;

			switch(mAIState)
			{
			case AIState.Idle:
				break;
			case AIState.Running:
				fSpeed = mRunSpeed;
				if(transform.position.z >= FootballUtil.sOpponentFieldEndzoneZ + 2.0f)
					mAIState = AIState.Touchdown;
				break;
			case AIState.Tackled:
				break;
			case AIState.Fall:
				fSpeed = 0.0f;
				// With TackleTime 1.0 the ball comes loose 0.5 s into Fall; the bBallAttached
				// check skips the drop once no ball is held.
				if(bBallAttached && fTimeInState >= Util.Tuning.RunningGame.TackleTime / 2.0f)
				{
					DetachBall(Vector3.down - transform.forward, 1.0f);
					fSpeed = 0.0f;
				}
				break;
			case AIState.Touchdown:
				fSpeed = 0.0f;

				if(bBallAttached && fTimeInState >= 0.5f)
				{
					if(GenericStringEvent != null)
						GenericStringEvent("touchdown");

					DetachBall(Vector3.down + (transform.forward / 2.0f), 30.0f);
				}
				break;
			}
			
			// fSpeed is non-zero only while Running, so this line moves the receiver at
			// mRunSpeed in that state alone.
			transform.position += v3Forward.normalized * fSpeed * Time.deltaTime;
            // The model child is put back to zero local position and rotation every frame.
            modelTransform.localEulerAngles = v3ModelRotation;
            modelTransform.localPosition = v3ModelLocalPos;
		}

		public void Run(Vector3 direction, float speed)
		{
			mAIState = AIState.Running;
			mRunSpeed = speed;
			transform.LookAt(transform.position + direction.normalized);
		}
	}
}	
