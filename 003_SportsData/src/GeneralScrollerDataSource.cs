using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A GeneralScroller's data source over a fixed list of items: an item shows when the scroller
/// takes it into a display slot and hides once the scroller has let it go.
/// </summary>
public class GeneralScrollerDataSource : IGeneralScrollerDataSource
{
	private readonly List<GeneralScrollItemBehavior> _items;

	public GeneralScrollerDataSource(IEnumerable<GeneralScrollItemBehavior> items)
	{
		_items = new List<GeneralScrollItemBehavior>(items);
	}

	public int GetItemCount()
	{
		return _items.Count;
	}

	public GeneralScrollItemBehavior GetItem(int index)
	{
		GeneralScrollItemBehavior item = _items[index];
		item.gameObject.SetActive(true);
		return item;
	}

	/// <summary>
	/// The scroller has already taken the item out of the slot (its parent is none now), so every
	/// item without a parent is hidden.
	/// </summary>
	public void UnparentItem(int index)
	{
		foreach (GeneralScrollItemBehavior item in _items)
		{
			if (item.transform.parent == null)
			{
				item.gameObject.SetActive(false);
			}
		}
	}
}
