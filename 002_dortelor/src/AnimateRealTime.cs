/*
 * Keeps an object's animations and trail running at real-time pace whatever Time.timeScale is.
 * Start caches whichever of the Animator, Animation and TrailRenderer components are present. Each
 * frame, Update sets the animation speeds to the inverse of the time scale and scales the trail
 * lifetime by it.
 */
using UnityEngine;

public class AnimateRealTime : MonoBehaviour 
{
    private Animator mAnimator;
    private Animation mAnimation;
    
    private TrailRenderer mTrail;
    private float fOriginalTrailTime;

	// Use this for initialization
	void Start () 
    {
        mAnimator = GetComponent<Animator>();
        mAnimation = GetComponent<Animation>();

        mTrail = GetComponent<TrailRenderer>();
        if(mTrail != null) { fOriginalTrailTime = mTrail.time; }
	}
	
	// Update is called once per frame
	void Update () 
    {
        float fOneOverTimeScale = 1f;
        // At timeScale 0.5 the speeds become 2. A zero scale would divide by zero, so the speed
        // stays at 1.
        if( Time.timeScale > 0f )
        {
            fOneOverTimeScale = 1f / Time.timeScale;
        } 
        else
        {
            fOneOverTimeScale = 1f;
        }
        
        if(mAnimator != null) { mAnimator.speed = fOneOverTimeScale; }
        if(mAnimation != null)
        {
            foreach(AnimationState animationState in mAnimation)
            {
                animationState.speed = fOneOverTimeScale;
            }
        }

        if(mTrail != null)
        {
            if( Time.timeScale > 0f )
            {
                // For example, an original trail time of 2 at timeScale 0.5 gives 1.
                mTrail.time = fOriginalTrailTime * Time.timeScale;
            }
            else
            {
                mTrail.time = 0f;
            }
        }
	}
}
