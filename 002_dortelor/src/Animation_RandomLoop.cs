/*
 * Plays an Animator through an in, loop and out sequence at random intervals for as long as the
 * component stays enabled, starting the cycle from OnEnable. Each step waits for the current
 * state's length on layer 0 before moving on.
 */
using UnityEngine;
using System.Collections;

public class Animation_RandomLoop : MonoBehaviour
{
    public string onAnimationName = "In";
    public string loopAnimationName = "Loop";
    public string offAnimationName = "Out";

    public Vector2 waitForSeconds = new Vector2(1f, 4f);
    public int minNumberOfLoops = 1;
    public int maxNumberOfLoops = 3;

    IEnumerator PlayAnimation_Randomly()
    {
        // With no Animator on this object the coroutine ends at once and nothing plays.
        Animator animControl = GetComponent<Animator>();

        if (animControl)
        {
            // Checked only once per full cycle, so disabling the component stops the cycle after
            // the current out animation finishes.
            while (enabled)
            {
                yield return new WaitForSeconds(Random.Range(waitForSeconds.x, waitForSeconds.y));
                animControl.Play(onAnimationName);
                // The two fixed-update waits give the Animator time to enter the state just played
                // before its length is read.
                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();
                yield return new WaitForSeconds(animControl.GetCurrentAnimatorStateInfo(0).length);
                animControl.Play(loopAnimationName);
                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();
                // The integer Random.Range excludes its upper bound, so with 1 and 3 the draw is 1
                // or 2. Each pass waits one length of the loop state.
                for (int i = 0; i < UnityEngine.Random.Range(minNumberOfLoops, maxNumberOfLoops); i++)
                {
                    yield return new WaitForSeconds(animControl.GetCurrentAnimatorStateInfo(0).length);
                }
                animControl.Play(offAnimationName);
                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();
                yield return new WaitForSeconds(animControl.GetCurrentAnimatorStateInfo(0).length);
            }
        }
    }

    void OnEnable()
    {
        StartCoroutine(PlayAnimation_Randomly());
    }
}
