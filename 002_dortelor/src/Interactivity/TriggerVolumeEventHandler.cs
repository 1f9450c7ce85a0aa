using UnityEngine;



namespace Interactivity
{
	// Event handler type	
	public delegate void TriggerVolumeEventHandler(GameObject colliderObject);		
}
