using System;
using UnityEngine;

/// <summary>
/// One marker of a scroller's breadcrumb row: it stands for the entry at its index, lights up
/// while that entry is highlighted and scrolls to it when tapped.
/// </summary>
public class BreadcrumbItemBehaviour : MonoBehaviour
{
	[SerializeField] private GameObject highlight;
	[SerializeField] private CardProxy card;

	private int _index;
	private Action<int> _onSelected;

	public int Index
	{
		get { return _index; }
	}

	/// <summary>
	/// Binds the marker to the entry at index; onSelected gets the index on a tap.
	/// </summary>
	public void Set(int index, Action<int> onSelected)
	{
		_index = index;
		_onSelected = onSelected;
	}

	public void Refresh(bool highlighted, bool instant)
	{
		if (highlight != null)
		{
			highlight.SetActive(highlighted);
		}
	}

	/// <summary>
	/// A marker that shows a small card shows its entry's card.
	/// </summary>
	public void TrySetupCard()
	{
		if (card != null)
		{
			card.RefreshCardView();
		}
	}

	public void OnClick()
	{
		if (_onSelected != null)
		{
			_onSelected(_index);
		}
	}

	/// <summary>
	/// A short buzz when a marker moves the scroller. The buzz is the device's (stand-in: this
	/// build has no vibrator, so nothing happens).
	/// </summary>
	public static void TryHaptics()
	{
	}
}
