/*
 * Base component for football actors that tracks whether the ball is attached and whether input is
 * enabled. Attaching hands the shared ball instance to AttachObjectScript on a mount joint, and
 * detaching launches it with a direction and speed and then raises BallDetachedEvent. Subclasses
 * override Awake, Begin, Reset, AnimEvent and SetInputEnabled, with Reset clearing both flags.
 */
using UnityEngine;

namespace Interactivity
{
    /// <summary>
    /// Unity adds an AttachObjectScript automatically when this component is added in the editor.
    /// </summary>
    [RequireComponent(typeof(AttachObjectScript))]
    public class GameActorScript : MonoBehaviour
    {
        public delegate void BallDetachedEventHandler();
        public event BallDetachedEventHandler BallDetachedEvent;

        protected bool bBallAttached;
        protected bool bInputEnabled;
		#region private
		protected Animator _mAnimator;
		/// <summary>
		/// The Animator is looked up lazily and cached. While none is found, every access searches
		/// again and asserts.
		/// </summary>
		protected Animator mAnimator
		{
			get
			{
			    if (_mAnimator == null)
			    {
			        _mAnimator = this.GetComponent<Animator>();
				    Debug.Assert(_mAnimator != null, "Unable to find animator for game actor script!");
			    }
			    return _mAnimator;
			}
		}
        #endregion

        // Use this for initialization
        void Start()
        {
        }

        protected virtual void Awake()
        {
        }

        public virtual void Begin()
        {
        }

        public virtual void Reset()
        {
            bBallAttached = false;
            bInputEnabled = false;
        }
        // Update is called once per frame
        void Update()
        {	
        }



        /// <summary>
        /// A null mountNode defaults to the right-hand joint. If that joint is also missing, or
        /// there is no attacher, nothing is attached and bBallAttached is unchanged.
        /// </summary>
        public void AttachBall(Transform mountNode)
        {
            AttachObjectScript attacher = this.GetComponent<AttachObjectScript>();
            if (attacher != null)
            {
                if (mountNode == null)
                {
                    mountNode = this.transform.FindChild(FootballUtil.sModelHandR);
                }

                if (mountNode != null)
                {
                    GameObject ball = Ball.GetInstance();
                    attacher.Attach(ball, mountNode, true);
                    bBallAttached = true;
                    
                }
            }
        }

        public void DetachBall(Vector3 direction, float speed)
        {
            AttachObjectScript attacher = this.GetComponent<AttachObjectScript>();
            if (attacher != null)
            {
                attacher.Detach(direction, speed);
                bBallAttached = false;
            }

            // The event is raised even when no AttachObjectScript was found. Without subscribers
            // the delegate is null, hence the check.
            if (BallDetachedEvent != null)
            {
                BallDetachedEvent();
            }
        }

        public virtual void AnimEvent(string eventname)
        {
        }

        public virtual void SetInputEnabled(bool enabled)
        {
            bInputEnabled = enabled;
        }

        public void PlaySound(string soundID)
        {
            AudioController.Play(soundID);
        }


    }
}
