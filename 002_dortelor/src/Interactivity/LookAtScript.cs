using UnityEngine;

namespace Interactivity
{
    /// <summary>
    /// Turns a humanoid's head toward the ball through Animator IK, blending the look weight in and
    /// out instead of snapping.
    /// </summary>
    public class LookAtScript : MonoBehaviour
    {
        public GameObject target;
        Animator mAnimator;
        public float thresholdDeg = 90.0f;
        public float LookSmoothing = 0.5f;
        public float MinDistance = 3.0f;
        public float MaxLookWeight = 0.5f;

        float fLookWeight = 0.5f;

        void Awake()
        {
            Reset();
        }

        public void Reset ()
        {
            mAnimator = GetComponent<Animator>( );
            fLookWeight = 0.5f; // lerp to the desired look weight over time
        }

        void Update()
        {
            target = Interactivity.Ball.GetInstance(); // set the current ball

            // Real delta time is used, so the head still turns while game time is paused.
            float deltaTime = TimeKeeperScript.Instance.realDeltaTime;
            if ( target != null )
            {
                Vector3 dir = target.transform.position; // point the right way
                Vector3 direction = dir - transform.position; // can only see forward, no behind or sides
                float dist = Vector3.Angle( transform.forward, direction.normalized );
                // The ball is tracked only within thresholdDeg of facing and at least MinDistance
                // away; a ball too close or behind lets the weight fall back to zero.
                if ( dist <= thresholdDeg && direction.magnitude >= MinDistance ) // only look when close
                {
                    fLookWeight = Mathf.Lerp( fLookWeight, MaxLookWeight, deltaTime * LookSmoothing ); // ramp up, and ease up to full tracking
                }
                else
                {
                    fLookWeight = Mathf.Lerp( fLookWeight, 0.0f, deltaTime * LookSmoothing ); // ramp down, and ease off into idle
                }
            }
            else
            {
                fLookWeight = Mathf.Lerp( fLookWeight, 0.0f, deltaTime * LookSmoothing ); // ramp down, and ease off into idle
            }
        }

        void OnAnimatorIK( int layerIndex )
        {
            if ( mAnimator != null )
            {
                target = Interactivity.Ball.GetInstance(); // confirm the ball didn't go away
                if ( target != null )
                {
                    Vector3 dir = target.transform.position; // get the ball
                    Vector3 direction = dir - transform.position; // dont track behind
                    float dist = Vector3.Angle( transform.forward, direction.normalized ); // ramp out to sides
                    if ( dist <= thresholdDeg && direction.magnitude >= MinDistance ) // current ball tracking
                    {
                        // When the ball is out of range the look position is not updated, so the
                        // head holds its last target while the weight fades.
                        mAnimator.SetLookAtPosition( target.transform.position );
                    }
                    else
                    {
                        // allow look target to freeze
                    }
                }
                else
                {
                    // allow look target to freeze
                }

                // (0=no look, 1=full look) lerped automatically for nice effect!
                mAnimator.SetLookAtWeight( fLookWeight );
            }
        }
    }
}
