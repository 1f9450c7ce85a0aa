using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Calls its event once each time it is enabled, after the set delay, then turns itself off so
/// the next enable calls it again.
/// </summary>
public class InvokeEvent : MonoBehaviour
{
	[SerializeField] private float delay;
	[SerializeField] private UnityEvent onInvoke = new UnityEvent();

	void OnEnable()
	{
		StartCoroutine(InvokeAfterDelay());
	}

	private IEnumerator InvokeAfterDelay()
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		onInvoke.Invoke();
		enabled = false;
	}
}
