/*
 * Gives animation events an OnAnimationFinished target that accepts an id and does nothing.
 */
using UnityEngine;

public class AnimationEventBehavhiour : MonoBehaviour
{
    public void OnAnimationFinished(string id)
    {
    }
}
