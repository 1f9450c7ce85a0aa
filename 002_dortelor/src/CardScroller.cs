using System;
using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using SportsData;
using UnityEngine;

/// <summary>
/// A Scroller of cards: each entry is a CardProxy (made from the proxy prefab and reused) with the
/// card of one item docked. Tapping a card asks OnSelectedCallback whether its selection may
/// change and keeps SelectedItems; in Single mode a new pick replaces the old one. Items can be
/// sorted by stats before they are shown.
/// </summary>
public class CardScroller : Scroller
{
	public enum SelectionMode
	{
		Single,
		MultiSelect,
	}

	public enum SortType
	{
		None,
		Stats,
	}

	public enum SortOrder
	{
		Ascending,
		Decending,
	}

	/// <summary>
	/// Gets the tapped view and whether it is to become selected; returns whether the change is
	/// allowed.
	/// </summary>
	public Func<BaseCardViewProxy, bool, bool> OnSelectedCallback;
	public Action<BaseCardViewProxy> OnLongPressCallback;
	public Action<CardProxy> OnItemBecameActiveCallback;

	[SerializeField] private CardProxy cardProxyPrefab;
	[SerializeField] private CardTypes.CardSize cardSize = CardTypes.CardSize.Small;

	private SelectionMode _selectionMode = SelectionMode.MultiSelect;
	private SortType _sortType = SortType.None;
	private SortOrder _sortOrder = SortOrder.Ascending;
	private List<InventoryItemData> _selectedItems = new List<InventoryItemData>();
	private CardDataSource _cardSource;

	/// <summary>
	/// The picked items; the list itself, so a change to it changes the picks.
	/// </summary>
	public List<InventoryItemData> SelectedItems
	{
		get { return _selectedItems; }
	}

	/// <summary>
	/// The view of the highlighted entry, or null when it is not shown.
	/// </summary>
	public BaseCardViewProxy HighlightedCard
	{
		get
		{
			GameObject item = HighlightedItem;
			if (item == null)
			{
				return null;
			}
			CardProxy proxy = item.GetComponent<CardProxy>();
			return proxy != null ? proxy.GetDockedCard() : null;
		}
	}

	public void SetSelectionMode(SelectionMode mode)
	{
		_selectionMode = mode;
	}

	/// <summary>
	/// Applies to the next Initialize.
	/// </summary>
	public void SetSortType(SortType sortType, SortOrder sortOrder)
	{
		_sortType = sortType;
		_sortOrder = sortOrder;
	}

	/// <summary>
	/// Shows the items (sorted as set) with initialItem highlighted, or the first item. Picks of
	/// items no longer listed are dropped.
	/// </summary>
	public void Initialize(IEnumerable<InventoryItemData> items, InventoryItemData initialItem = null, bool forceReparent = false)
	{
		List<InventoryItemData> list = Sort(items.ToList());
		_selectedItems.RemoveAll(item => !list.Contains(item));

		if (_cardSource != null)
		{
			_cardSource.Dispose();
		}
		_cardSource = new CardDataSource(this, list);

		int initialIndex = initialItem != null ? Mathf.Max(list.IndexOf(initialItem), 0) : 0;
		Initialize(_cardSource, initialIndex, forceReparent);
	}

	public override void Terminate()
	{
		base.Terminate();
		if (_cardSource != null)
		{
			_cardSource.Dispose();
			_cardSource = null;
		}
	}

	public List<InventoryItemData> GetItemList()
	{
		return _cardSource != null ? _cardSource.Items : new List<InventoryItemData>();
	}

	public int GetCardIndex(InventoryItemData card)
	{
		return _cardSource != null ? _cardSource.Items.IndexOf(card) : -1;
	}

	public void SetSelectedItems(List<InventoryItemData> items)
	{
		if (!ReferenceEquals(items, _selectedItems))
		{
			_selectedItems.Clear();
			_selectedItems.AddRange(items);
		}
		RefreshSelection();
	}

	public void ClearSelected()
	{
		_selectedItems.Clear();
		RefreshSelection();
	}

	/// <summary>
	/// Takes the item out of the list (and the picks) and closes the gap.
	/// </summary>
	public void RemoveCard(InventoryItemData item)
	{
		int index = GetCardIndex(item);
		if (index >= 0)
		{
			_selectedItems.Remove(item);
			RemoveItem(index);
		}
	}

	/// <summary>
	/// Docks every shown entry's card again from its item and lays the entries out anew.
	/// </summary>
	public void ForceUpdate()
	{
		if (dataSource == null)
		{
			return;
		}
		foreach (KeyValuePair<int, ScrollItemBehavior> kvp in displayedItems.ToList())
		{
			if (kvp.Key < dataSource.GetItemCount())
			{
				dataSource.UpdateItem(kvp.Key, kvp.Value);
			}
		}
		UpdateItems();
		RefreshSelection();
	}

	protected override void OnItemBecameActive(ScrollItemBehavior item)
	{
		CardProxy proxy = item as CardProxy;
		if (proxy != null)
		{
			BaseCardViewProxy view = proxy.GetDockedCard();
			if (view != null)
			{
				view.SetSelected(_selectedItems.Contains(view.GetItemData()));
			}
			if (OnItemBecameActiveCallback != null)
			{
				OnItemBecameActiveCallback(proxy);
			}
		}
	}

	private void OnCardClicked(BaseCardViewProxy view)
	{
		if (!Interactable || view == null)
		{
			return;
		}

		InventoryItemData item = view.GetItemData();
		bool select = !_selectedItems.Contains(item);
		if (OnSelectedCallback != null && !OnSelectedCallback(view, select))
		{
			return;
		}

		if (select)
		{
			if (_selectionMode == SelectionMode.Single)
			{
				_selectedItems.Clear();
			}
			if (!_selectedItems.Contains(item))
			{
				_selectedItems.Add(item);
			}
		}
		else
		{
			_selectedItems.Remove(item);
		}
		RefreshSelection();
	}

	private void OnCardLongPressed(BaseCardViewProxy view)
	{
		if (Interactable && view != null && OnLongPressCallback != null)
		{
			OnLongPressCallback(view);
		}
	}

	private void RefreshSelection()
	{
		foreach (ScrollItemBehavior item in DisplayedItems)
		{
			CardProxy proxy = item as CardProxy;
			BaseCardViewProxy view = proxy != null ? proxy.GetDockedCard() : null;
			if (view != null)
			{
				view.SetSelected(_selectedItems.Contains(view.GetItemData()));
			}
		}
	}

	private List<InventoryItemData> Sort(List<InventoryItemData> items)
	{
		if (_sortType != SortType.Stats)
		{
			return items;
		}

		IOrderedEnumerable<InventoryItemData> sorted = _sortOrder == SortOrder.Ascending
			? items.OrderBy(StatsKey)
			: items.OrderByDescending(StatsKey);
		return sorted.ToList();
	}

	/// <summary>
	/// A player card sorts by its skill, a boost by its rank.
	/// </summary>
	private static double StatsKey(InventoryItemData item)
	{
		PlayerData player = item as PlayerData;
		if (player != null)
		{
			return player.GetSkillValue();
		}
		BoostData boost = item as BoostData;
		return boost != null ? (double)boost.ItemRank : 0d;
	}

	/// <summary>
	/// The entries of one Initialize: proxies are made from the prefab as needed and reused once
	/// the scroller has let them go.
	/// </summary>
	private class CardDataSource : IScrollerDataSource
	{
		private readonly CardScroller _owner;
		private readonly List<CardProxy> _proxies = new List<CardProxy>();
		private readonly CardTypes.CardInitParams _initParams;

		public List<InventoryItemData> Items { get; private set; }

		public CardDataSource(CardScroller owner, List<InventoryItemData> items)
		{
			_owner = owner;
			Items = items;
			_initParams = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, owner.cardSize);
		}

		public int GetItemCount()
		{
			return Items.Count;
		}

		public ScrollItemBehavior GetItem(int index)
		{
			CardProxy proxy = _proxies.FirstOrDefault(p => p != null && !p.ItemActive);
			if (proxy == null)
			{
				proxy = (CardProxy)UnityEngine.Object.Instantiate(_owner.cardProxyPrefab, new Vector3(0, -3000f, 0), Quaternion.identity);
				proxy.Setup<BaseCardViewProxy>(_owner.OnCardClicked, _owner.OnCardLongPressed);
				_proxies.Add(proxy);
			}
			proxy.DockCard(Items[index], _initParams);
			return proxy;
		}

		public BreadcrumbItemBehaviour[] GetBreadcrumbItems()
		{
			return null;
		}

		public void DestroyBreadcrumbItems()
		{
		}

		public void RemoveItem(int index)
		{
			Items.RemoveAt(index);
		}

		public void UpdateItem(int index, ScrollItemBehavior item)
		{
			CardProxy proxy = item as CardProxy;
			if (proxy != null)
			{
				proxy.DockCard(Items[index], _initParams);
			}
		}

		public Vector2 GetItemSize(int index)
		{
			return _owner.cardProxyPrefab.RectTransform().sizeDelta;
		}

		/// <summary>
		/// Gives every docked card back to the CardManager and removes the proxies.
		/// </summary>
		public void Dispose()
		{
			foreach (CardProxy proxy in _proxies)
			{
				if (proxy != null)
				{
					proxy.ReturnDockedCardToManager();
					UnityEngine.Object.Destroy(proxy.gameObject);
				}
			}
			_proxies.Clear();
		}
	}
}
