using UnityEngine;

/// <summary>
/// Base of the small views that show one reward; Reset clears a pooled view before it is used
/// again.
/// </summary>
public class GeneralRewardView : MonoBehaviour
{
	public virtual void Reset()
	{
	}
}
