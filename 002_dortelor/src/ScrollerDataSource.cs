using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data source over a fixed set of entry objects, each carrying a ScrollItemBehavior. Given a
/// breadcrumb prefab, it makes one marker per entry under the breadcrumb parent.
/// </summary>
public class ScrollerDataSource : IScrollerDataSource
{
	private List<GameObject> _items;
	private BreadcrumbItemBehaviour _breadcrumbPrefab;
	private Transform _breadcrumbParent;
	private BreadcrumbItemBehaviour[] _breadcrumbItems;

	public ScrollerDataSource(GameObject[] items, BreadcrumbItemBehaviour breadcrumbPrefab = null, Transform breadcrumbParent = null)
	{
		_items = items != null ? new List<GameObject>(items) : new List<GameObject>();
		_breadcrumbPrefab = breadcrumbPrefab;
		_breadcrumbParent = breadcrumbParent;
	}

	public int GetItemCount()
	{
		return _items.Count;
	}

	public ScrollItemBehavior GetItem(int index)
	{
		return _items[index].GetComponent<ScrollItemBehavior>();
	}

	/// <summary>
	/// The markers, made on first call; null without a breadcrumb prefab.
	/// </summary>
	public BreadcrumbItemBehaviour[] GetBreadcrumbItems()
	{
		if (_breadcrumbPrefab == null)
		{
			return null;
		}

		if (_breadcrumbItems == null)
		{
			_breadcrumbItems = new BreadcrumbItemBehaviour[_items.Count];
			for (int i = 0; i < _items.Count; i++)
			{
				_breadcrumbItems[i] = (BreadcrumbItemBehaviour)Object.Instantiate(_breadcrumbPrefab);
				_breadcrumbItems[i].transform.SetParent(_breadcrumbParent, false);
			}
		}
		return _breadcrumbItems;
	}

	public void DestroyBreadcrumbItems()
	{
		if (_breadcrumbItems != null)
		{
			foreach (BreadcrumbItemBehaviour item in _breadcrumbItems)
			{
				if (item != null)
				{
					Object.Destroy(item.gameObject);
				}
			}
			_breadcrumbItems = null;
		}
	}

	public void RemoveItem(int index)
	{
		_items.RemoveAt(index);
	}

	/// <summary>
	/// The entries are fixed objects, so an entry already shows its own data.
	/// </summary>
	public void UpdateItem(int index, ScrollItemBehavior item)
	{
	}

	public Vector2 GetItemSize(int index)
	{
		return _items[index].RectTransform().sizeDelta;
	}
}
