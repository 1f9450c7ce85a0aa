using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Permissions;

namespace SportsData
{
	/// <summary>
	/// Wrapper class to provide a better Exception when encountering a key not found and to make a regular dictionary read only
	/// 
	/// This class wraps a <c>IDictionary<TKey, TValue></c>
	/// </summary>
	[DebuggerTypeProxy(typeof(ReadOnlyDictWrapperDebugView<,>))]
	[DebuggerDisplay("Count = {Count}")]
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ReadOnlyDictWrapper<TKey, TVal> : IEnumerable<KeyValuePair<TKey, TVal>>
	{
		/// <summary>
		/// Holds the caller's dictionary by reference, so outside changes show through this
		/// wrapper.
		/// </summary>
		IDictionary<TKey, TVal> collection;

		/// <Summary>
		/// Constructor 
		/// </Summary>
		/// <param name="dic"> The dictionary to wrap </param>
		public ReadOnlyDictWrapper(IDictionary<TKey,TVal> dic)
		{
			if (dic == null)
				throw new System.ArgumentNullException("dictionaryToWrap");
			collection = dic;
		}

		#region IEnumerable members
		/// <summary>
		/// Implements the IEnumerable{KeyValuePair{TKey,TVal}} method
		/// </summary>
		IEnumerator<KeyValuePair<TKey, TVal>> IEnumerable<KeyValuePair<TKey, TVal>>.GetEnumerator()
		{
			return collection.GetEnumerator();
		}

		/// <summary>
		/// Implements the <c>IEnumerable</c> method
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return collection.GetEnumerator();
		}
		#endregion

		#region public properties and methods

		/// <summary>
		/// Gets the element with the specified key.
		/// </summary>
		/// <remarks>
		/// This is the same as get_Item, but with a better exception.
		/// </remarks>
		/// <param name="key"></param>
		/// <exception cref="KeyNotFoundException">if key is not present in the underlying dictionary</exception>
		/// <returns></returns>
		public TVal this[TKey key]
		{
			get
			{
				try
				{
					return collection[key];
				}
				catch (KeyNotFoundException e)
				{
					// Only the inner exception of the caught error is passed on, not the caught
					// exception itself; the key is added to the message.
					throw new BetterKeyNotFoundException<TKey>(key, e.Message + ": '" + key.ToString() + "'", e.InnerException);
				}
			}
		}

		/// <summary>
		/// Adds the specified key and value to the dictionary.
		/// </summary>
		internal void Add(TKey key, TVal value)
		{
			try
			{
				collection.Add(key, value);
			}
			catch ( ArgumentException e )
			{
				throw new BetterArgumentException<TKey>(key, e.Message + ": '" + key.ToString() + "'", e.InnerException);
			}
		}

		/// <summary>
		/// Gets the number of key/value pairs contained in the underlying dictionary.
		/// </summary>
		public int Count
		{
			get
			{
				return collection.Count;
			}
		}

		/// <summary>
		/// Get's the keys in the underlying dictionary.
		/// </summary>
		public ICollection<TKey> Keys
		{
			get
			{
				return collection.Keys;
			}
		}

		/// <summary>
		/// Gets the values in the underlying dictionary.
		/// </summary>
		public ICollection<TVal> Values
		{
			get
			{
				return collection.Values;
			}
		}

		/// <summary>
		/// Determines whether the dictionary contains the specified key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns>true if the underlying dictionary contains an element with the specified key; otherwise, false.</returns>
		public bool ContainsKey(TKey key)
		{
			return collection.ContainsKey(key);
		}

		/// <summary>
		/// Removes the element by the key from the dictionary.
		/// </summary>
		public bool Remove(TKey key)
		{
			// Public and writes to the wrapped dictionary, so the read-only idea holds only for
			// adding.
			return collection.Remove(key);
		}

		/// <summary>
		/// Gets the value associated with the specified key
		/// </summary>
		public bool TryGetValue(TKey key, out TVal value)
		{
			return collection.TryGetValue(key, out value);
		}

		/// <summary>
		/// Copies the elements of the underlying dictionary to an array, starting at a particular index
		/// </summary>
		public void CopyTo(KeyValuePair<TKey, TVal>[] array, int arrayIndex)
		{
			ICollection<KeyValuePair<TKey, TVal>> c = collection;
			c.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Returns a standard <c>Dictionary>TKey, TVal></c> copy of the collection
		/// </summary>
		public Dictionary<TKey, TVal> ToDictionary()
		{
			Dictionary<TKey, TVal> d = new Dictionary<TKey, TVal>();
			
			// uses enumerable
			foreach (KeyValuePair<TKey, TVal> kvp in collection)
			{
				// Indexer assignment never throws on duplicates, and the result is a copy
				// independent of the wrapped dictionary.
				d[kvp.Key] = kvp.Value;
			}
			
			return d;
		}
		#endregion
	}

	/// <summary>
	/// Used to provide debugger with a real idea of what is happening with instance of <c>ReadOnlyDictWrapper</c>, rather than just displaying "Count" in the debugger
	/// </summary>
    sealed class ReadOnlyDictWrapperDebugView<TKey, TValue>
    {
        public ReadOnlyDictWrapperDebugView(ReadOnlyDictWrapper<TKey, TValue> dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }
 
            dict = dictionary;
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public KeyValuePair<TKey, TValue>[] Items
        {
            get
            {
                // The array is sized from Count first and then filled, for the debugger's view
                // only.
                KeyValuePair<TKey, TValue>[] items = new KeyValuePair<TKey, TValue>[dict.Count];
                dict.CopyTo(items, 0);
                return items;
            }
        }
        
        private ReadOnlyDictWrapper<TKey, TValue> dict;
    }

}
