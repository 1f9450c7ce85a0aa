/*
 * Turns on the GameObject in obj once each time this component is enabled, either at once or after
 * delayAmount seconds through a coroutine, and then disables the component again.
 */
using UnityEngine;

public class ActivateObject : MonoBehaviour
{
    public GameObject obj;
    public bool delay;
    public float delayAmount = 1f;

    public void Activate()
    {
        if (obj)
        {
            obj.SetActive( true );
        }
    }
    
    System.Collections.IEnumerator DelayActivate()
    {
        yield return new WaitForSeconds(delayAmount);
        Activate();
    }
    
    void OnEnable()
    {
        if (delay)
        {
            StartCoroutine(DelayActivate());
        }
        else
        {
            Activate();
        }
        // Disabling here lets a later re-enable activate obj again, and a pending delay still
        // completes because disabling a component does not stop its coroutines.
        enabled = false;
    }
}
