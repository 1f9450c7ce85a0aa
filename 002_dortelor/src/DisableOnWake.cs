/*
 * Hides its GameObject as soon as Unity wakes the component, so the object never stays active in
 * play.
 */
using UnityEngine;

public class DisableOnWake : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }
}
