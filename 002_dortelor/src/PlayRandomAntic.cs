/*
 * Plays occasional "antic" animations on the Animator on this object. While enabled, a blink loop
 * on animator layer 1 plays "Blink" at random intervals, and now and then a numbered head antic
 * instead. On layer 0, PlayOnce plays one randomly chosen antic. PlayAtWill starts a loop that
 * plays a random antic and then returns to whatever state was playing before. Each loop fetches
 * the Animator itself.
 */
using System.Collections;
using UnityEngine;

public class PlayRandomAntic:MonoBehaviour
{
    /// <summary>
    /// Both components default to zero, so unless set in the inspector the antic loop waits no time
    /// between antics.
    /// </summary>
    public Vector2 _waitTimeRangeInSeconds;
    public Vector2 _blinkWaitTimeRangeInSeconds = new Vector2(5,10);
    public Vector2 _headAnticWaitTimeRangeInSeconds = new Vector2(5, 10);
    public int _headAnticCount;
    public string headAnticPrefix = "Antic";
    public string[] _anticAnimationNames;
    public Animator _animControl;
    
    
    void PlayRandomAnticMajor()
    {
        _animControl = GetComponent<Animator>();
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
        // be picked.
        _animControl.Play(_anticAnimationNames[Random.Range(0, _anticAnimationNames.Length)]);

    }

    IEnumerator PlayAnticAtRandom()
    {
        yield return new WaitForSeconds(0.1f);
        _animControl = GetComponent<Animator>();
        // The `this` test is Unity's destroyed-object check. An empty name array ends the
        // coroutine without looping.
        if (this && _animControl != null && _anticAnimationNames.Length > 0)
        {
            while (enabled)
            {
                yield return new WaitForSeconds(Random.Range(_waitTimeRangeInSeconds.x,_waitTimeRangeInSeconds.y));
                // Remembers the layer-0 state by hash so the character can return to it once the
                // antic finishes.
                int curAnimHash = _animControl.GetCurrentAnimatorStateInfo(0).nameHash;
                _animControl.Play(_anticAnimationNames[Random.Range(0, _anticAnimationNames.Length)]);
                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();    //wait 2 frames to compensate for the animator delay
                // The wait uses the length of the state now on layer 0, which should be the antic
                // just started.
                yield return new WaitForSeconds(_animControl.GetCurrentAnimatorStateInfo(0).length);
                _animControl.Play(curAnimHash);
            }
            
        }
        yield return 0;
    }
    
    

    IEnumerator PlayRandomBlink()
    {
        if (!_animControl)
        {
            _animControl = GetComponent<Animator>();
        }

        // The first delay is drawn from 0 rather than x, so the first blink can come sooner than
        // later ones.
        yield return new WaitForSeconds(Random.Range(0f,_blinkWaitTimeRangeInSeconds.y));
        _animControl.SetLayerWeight(1, 1f);
        _animControl.Play("Blink", 1);
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();    //wait 2 frames to compensate for the animator delay
        yield return new WaitForSeconds(_animControl.GetCurrentAnimatorStateInfo(1).length);
        _animControl.SetLayerWeight(1, 0f);
        // Counts down by blink gaps and blink lengths. For example, it draws 7, a gap of 4 leaves
        // 3, a 0.5 s blink leaves 2.5, and a next gap of 4 reaches -1.5, so a head antic plays
        // instead.
        float timeUntilNextHeadAntic = Random.Range(_headAnticWaitTimeRangeInSeconds.x, _headAnticWaitTimeRangeInSeconds.y);
        while (enabled)
        {
            float timeBetweenBlink = Random.Range(_blinkWaitTimeRangeInSeconds.x, _blinkWaitTimeRangeInSeconds.y);
            yield return new WaitForSeconds(timeBetweenBlink);
            timeUntilNextHeadAntic -= timeBetweenBlink;
            _animControl.SetLayerWeight(1, 1f);
            if(timeUntilNextHeadAntic <= 0)
            {
                timeUntilNextHeadAntic = Random.Range(_headAnticWaitTimeRangeInSeconds.x, _headAnticWaitTimeRangeInSeconds.y);
                if (_headAnticCount > 0)
                {
                    // States are named prefix plus 1.._headAnticCount, e.g. count 3 gives "Antic1"
                    // to "Antic3". With a count of 0, nothing plays on that turn.
                    _animControl.Play(headAnticPrefix + Random.Range(1, _headAnticCount + 1), 1);
                    yield return new WaitForFixedUpdate();
                    yield return new WaitForFixedUpdate();    //wait 2 frames to compensate for the animator delay
                    yield return new WaitForSeconds(_animControl.GetCurrentAnimatorStateInfo(1).length);
                }
            }
            else
            {
                _animControl.Play("Blink", 1);
                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();    //wait 2 frames to compensate for the animator delay
                float animLength = _animControl.GetCurrentAnimatorStateInfo(1).length;
                timeUntilNextHeadAntic -= animLength;
                yield return new WaitForSeconds(animLength);
            }
            _animControl.SetLayerWeight(1, 0f);
        }
    }

    
    public void PlayAtWill()
    {
        // Each call starts another independent loop, so calling it twice runs two loops at once.
        StartCoroutine(PlayAnticAtRandom());
    }

    public void PlayOnce()
    {
        if (enabled )
        {
            PlayRandomAnticMajor(); 
        }

    }
    

    void OnEnable()
    {
        // A fresh blink loop starts on every enable.
        StartCoroutine(PlayRandomBlink());
    }


    

}
