/*
 * Provides a base class that tags every inventory document with its item type, and a simple
 * in-memory list of those items. The list preserves insertion order. Items come out of it either
 * filtered by concrete type or one at a time from the front.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using System.Linq.Expressions;
using Newtonsoft.Json; 
using Newtonsoft.Json.Serialization;

namespace SportsData
{
	// Base Data for each Inventory Type
	[JsonObject(MemberSerialization.OptIn)]
	public class InventoryItemData : Document
	{
		[JsonProperty]
		public readonly InventoryItemType inventoryItemType;

		// protected to allow serialization at the level of each Inventory Type
		protected InventoryItemData(InventoryItemType type ) 
		{
			inventoryItemType = type;
		}
	}

	public class InventoryItemList
	{
		private List<InventoryItemData> _list = new List<InventoryItemData>();

		public InventoryItemList()
		{
		}

		/// <summary>
		/// The generic parameter only restricts what can be added; every item lands in one shared
		/// list.
		/// </summary>
		public void Add<T>( T item ) where T : InventoryItemData
		{
			_list.Add( item );
		}

		public void Add(InventoryItemList otherList)
		{
			foreach (var item in otherList._list)
			{
				_list.Add(item);
			}
		}

		/// <summary>
		/// Builds a new list of the items that are T or derived from T, keeping their original
		/// order. Items of other types are left out.
		/// </summary>
		public List<T> GetAll<T>() where T : InventoryItemData
		{
			List<T> retList = new List<T>();
			foreach (InventoryItemData item in _list)
			{
				T typedItem = item as T;
				if (typedItem != null)
				{
					retList.Add(typedItem);
				}
			}

			return retList;
		}

		/// <summary>
		/// Removes and returns the oldest item, or null when the list is empty.
		/// </summary>
		public InventoryItemData pop()
		{
			if( _list.Count == 0 ) {
				return null;

			} else {
				InventoryItemData retVal = _list[0];
				_list.RemoveAt(0);
				return retVal;
			}
			
			
		}
		
		public int Count()
		{
			return _list.Count;
		}

	}

}
