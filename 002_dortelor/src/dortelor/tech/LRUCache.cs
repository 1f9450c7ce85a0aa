using System;
using System.Collections.Generic;

namespace dortelor.tech
{
	/// <summary>
	/// Key-value cache of fixed capacity that drops the least recently used entry when full. An
	/// entry dropped that way (or by Reset) is handed to the callback given when it was added;
	/// remove drops an entry without calling it.
	/// </summary>
	public class LRUCache<K, V>
	{
		public delegate void ValueRemovedCallback(V value);

		/// <summary>
		/// An entry as the debug views list it; Rank 0 is the most recently used.
		/// </summary>
		public class DebugItem
		{
			public K Key;
			public V Value;
			public int Rank;
		}

		private class Entry
		{
			public K key;
			public V value;
			public ValueRemovedCallback onRemoved;
		}

		private readonly int _capacity;
		private readonly LinkedList<Entry> _order = new LinkedList<Entry>();
		private readonly Dictionary<K, LinkedListNode<Entry>> _map = new Dictionary<K, LinkedListNode<Entry>>();

		public LRUCache(int capacity)
		{
			_capacity = capacity;
		}

		/// <summary>
		/// Adds or replaces the entry as the most recently used; when the cache is over capacity
		/// the least recently used entry is dropped.
		/// </summary>
		public void add(K key, V value, ValueRemovedCallback onRemoved = null)
		{
			LinkedListNode<Entry> node;
			if (_map.TryGetValue(key, out node))
			{
				_order.Remove(node);
				_map.Remove(key);
			}

			node = _order.AddFirst(new Entry { key = key, value = value, onRemoved = onRemoved });
			_map[key] = node;

			while (_map.Count > _capacity && _order.Last != null)
			{
				Evict(_order.Last);
			}
		}

		/// <summary>
		/// The value, now the most recently used; default when the key is not cached.
		/// </summary>
		public V get(K key)
		{
			LinkedListNode<Entry> node;
			if (!_map.TryGetValue(key, out node))
			{
				return default(V);
			}
			_order.Remove(node);
			_order.AddFirst(node);
			return node.Value.value;
		}

		/// <summary>
		/// The value, leaving the use order as it is.
		/// </summary>
		public V getNoRelocate(K key)
		{
			LinkedListNode<Entry> node;
			return _map.TryGetValue(key, out node) ? node.Value.value : default(V);
		}

		public void remove(K key)
		{
			LinkedListNode<Entry> node;
			if (_map.TryGetValue(key, out node))
			{
				_order.Remove(node);
				_map.Remove(key);
			}
		}

		/// <summary>
		/// The first value, least recently used first, for which match is true; match may remove
		/// entries.
		/// </summary>
		public V FindItem(Func<K, V, bool> match)
		{
			List<Entry> entries = new List<Entry>(_order);
			for (int i = entries.Count - 1; i >= 0; i--)
			{
				if (match(entries[i].key, entries[i].value))
				{
					return entries[i].value;
				}
			}
			return default(V);
		}

		/// <summary>
		/// Drops every entry, handing each to its callback.
		/// </summary>
		public void Reset()
		{
			while (_order.Last != null)
			{
				Evict(_order.Last);
			}
		}

		public List<DebugItem> GetDebugItems()
		{
			List<DebugItem> items = new List<DebugItem>();
			int rank = 0;
			foreach (Entry entry in _order)
			{
				items.Add(new DebugItem { Key = entry.key, Value = entry.value, Rank = rank++ });
			}
			return items;
		}

		private void Evict(LinkedListNode<Entry> node)
		{
			_order.Remove(node);
			_map.Remove(node.Value.key);
			if (node.Value.onRemoved != null)
			{
				node.Value.onRemoved(node.Value.value);
			}
		}
	}
}
