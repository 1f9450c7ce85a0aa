/*
 * Awake applies the serialized flag to SwrveLog.Verbose, and Toggle flips verbose logging and
 * saves the new state back.
 */
using UnityEngine;

public class ThirdPartySwrveLogToggle : MonoBehaviour {
	
	[SerializeField]
	[HideInInspector]
	private bool enabled;

	void Awake()
	{
		SwrveLog.Verbose = enabled;
	}
	
	public void Toggle()
	{
		SwrveLog.Verbose = !SwrveLog.Verbose;
		this.enabled = SwrveLog.Verbose;
	}
	
	public bool IsEnabled()
	{
		return SwrveLog.Verbose;
	}
}
