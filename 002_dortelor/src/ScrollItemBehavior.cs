using UnityEngine;

/// <summary>
/// An entry of a Scroller. The scroller sets ItemActive while the entry is shown and reports
/// where it sits across the view (0 at one edge, 1 at the other) through OnPositionChanged.
/// </summary>
public class ScrollItemBehavior : MonoBehaviour
{
	protected bool itemActive;

	public bool ItemActive
	{
		get { return itemActive; }
		set
		{
			if (itemActive != value)
			{
				itemActive = value;
				OnActiveStateChanged();
			}
		}
	}

	protected virtual void OnActiveStateChanged()
	{
	}

	public virtual void OnPositionChanged(float progress)
	{
	}
}
