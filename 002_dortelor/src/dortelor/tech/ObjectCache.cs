/*
 * Keeps Unity objects in an LRUCache keyed by K, each wrapped with a reference count, and destroys
 * an object only once its count is zero. Get and AddWithRef take a reference, and Remove gives one
 * back. ForceRemove and FindAndRemoveObject destroy idle entries and drop them from the cache.
 * OnObjectRemoved is the removal callback passed with each add, and it applies the same zero-count
 * rule. Destruction goes through the onDestroy action if one was given, otherwise through
 * GameObject.Destroy.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Object = UnityEngine.Object;
using UnityEngine;

namespace dortelor.tech
{
	public class ObjectCache<K, V> where V : Object
	{
		private bool		_debug				      = false;                             // Used for DEBUG, writing out textures and data to ensure that objects are being destroyed properly
		private string		_debugFileName		  = "/object_cache_log.txt";	         // Used for DEBUG - filename to write content to!
		private int			_debugCount			    = 0;						                       // Increment to count up the contents of the callstacks!

		/// <summary>
		/// Pairs a cached object with its number of outstanding users; the count is changed in
		/// place on the instance the cache holds.
		/// </summary>
		public class ObjectRefInfo<V2> where V2: Object
		{
			public V2 data;
			public int refCount;
			
			public ObjectRefInfo(V2 _data, int initialRefCount)
			{
				data = _data;
				refCount = initialRefCount;
			}
		}
		
		LRUCache<K, ObjectRefInfo<V>>	      _cache;
		LRUCache<K, ObjectRefInfo<V>>.ValueRemovedCallback	_callback;
		Action<V>				                              _onDestroy;
		
		public ObjectCache(int capacity, Action<V> onDestroy = null)
		{
			_cache		= new LRUCache<K, ObjectRefInfo<V>>(capacity);
			// Stored once so every add passes the same delegate instance.
			_callback	= OnObjectRemoved;
			_onDestroy	= onDestroy;

			if (_debug)
			{
				File.WriteAllText(Application.temporaryCachePath + _debugFileName, string.Empty);// Clears the contents of the text file
			}
		}

		public void			Reset() { _cache.Reset(); }

		public List<LRUCache<K, ObjectRefInfo<V>>.DebugItem>	GetDebugItems()
		{
			return _cache.GetDebugItems();
		}
		
		/// <summary>
		/// Returns null for a missing key. A hit counts as a new reference, so each successful Get
		/// needs a matching Remove before the object can be destroyed.
		/// </summary>
		public V			Get(K key)
		{
			V result = null;
			ObjectRefInfo<V> refInfo = GetObjectRefInfo(key);
			if (refInfo != null)
			{
				result = refInfo.data;
				refInfo.refCount++;
			}
			return result;
		}
		
		private string	ToHashCodeString(ObjectRefInfo<V> refInfo)
		{
			return (refInfo == null ? "\nnull" : "\nHashCode: " + refInfo.GetHashCode() + "\nRefCount: " + refInfo.refCount);
		}
		
		/// <summary>
		/// A key already present keeps its stored object and count. The new value is not stored and
		/// only a mismatch is reported, so AddWithRef on an existing key takes no reference.
		/// </summary>
		private void	AddHelper(K key, V val, int refCount)
		{
			Debug.Assert(val != null, "Invalid value being added to Object Cache!");
			ObjectRefInfo<V> refInfo = GetObjectRefInfo(key);
			if (refInfo != null)
			{
				string errorMsg = "Key " + key + ": Conflicting Value: " + refInfo.data + " vs. " + val + "; Instace Id: " + refInfo.data.GetInstanceID() + " vs. " + val.GetInstanceID() + "; Name: " + refInfo.data.name + " vs. " + val.name;
				Debug.Assert(refInfo.data == val, errorMsg);
				if (refInfo.data != val)
				{
					Debug.LogError(errorMsg);
				}
			}
			else
			{
				_cache.add(key, new ObjectRefInfo<V>(val, refCount), _callback);
			}
		}
		
		public void		Add(K key, V val)
		{
			AddHelper(key, val, 0);
		}
		
		public void		AddWithRef(K key, V val)
		{
			AddHelper(key, val, 1);
		}
		
		/// <summary>
		/// Trace: a count of 2 becomes 1 and the entry stays; a count of 1 becomes 0, the object is
		/// destroyed and the key removed; a count of 0 is destroyed at once. A missing key does
		/// nothing.
		/// </summary>
		public void		ForceRemove(K key)
		{
			ObjectRefInfo<V> refInfo = _cache.getNoRelocate(key);
			bool	bAttemptDispose = AttemptDestroy(refInfo, _onDestroy);
			if (bAttemptDispose)
			{
				//success
				_cache.remove(key);	
			}
		}
		
		/// <summary>
		/// Gives back one reference without destroying anything. At zero the count stays zero and a
		/// warning is logged, and the object remains cached until ForceRemove, a match in
		/// FindAndRemoveObject, or removal by the LRUCache.
		/// </summary>
		public void		Remove(K key)
		{
			ObjectRefInfo<V> refInfo = _cache.getNoRelocate(key);
			AttemptDecrementRefCount(refInfo);
		}

		/// <summary>
		/// Only entries nobody references are tested, and a match is destroyed and removed from
		/// inside the search callback. Returns true when FindItem yields an entry, and false when
		/// matchCB is null.
		/// </summary>
		public bool FindAndRemoveObject(object cbParam, Func<object, V, bool> matchCB)
		{
			Debug.Assert(matchCB != null, "No Matching CB provided!  Please see Morgan!");

			bool bResult = false;
			if (matchCB != null)
			{
				ObjectRefInfo<V> item = _cache.FindItem((key, refInfo) => 
				{
					bool bMatches = (refInfo.refCount == 0) && matchCB(cbParam, refInfo.data);

					if (bMatches)
					{
						ForceRemove(key);
					}
					
					return bMatches; 
				});
				
				bResult = (item != null);
			}

			return bResult;
		}

		/// <summary>
		/// Appends a numbered entry with a call stack to the temp log, only when _debug is set; the
		/// constructor empties that file first.
		/// </summary>
		private void	PrintStackToFile(string desc)
		{
			if (_debug)
			{
				using (StreamWriter	sw = new StreamWriter(Application.temporaryCachePath + _debugFileName, true))  // Opens StreamWriter
				{
					string descStr		= (_debugCount + 1) + ") Description: " + desc;
					string	callStack	= DebugUtil.GenerateCallStack(2);

					sw.WriteLine(descStr);
					sw.WriteLine(callStack);
					sw.WriteLine("\n");

					++_debugCount;
				}
			}
		}
					
		private ObjectRefInfo<V>	GetObjectRefInfo(K key)
		{
			return _cache.get(key);
		}
		
		private static void AttemptDecrementRefCount(ObjectRefInfo<V> refInfo)
		{
			if (refInfo != null)
			{
				if (refInfo.refCount > 0)
				{
					refInfo.refCount--;
				}
				else
				{
					Debug.LogWarning("Attempting to Reduce Ref Count of unreferenced object!", refInfo.data);
				}
			}
		}
		
		/// <summary>
		/// Decrements once, then destroys only if the count has reached zero. A true result means
		/// the object was destroyed and the caller should drop the key.
		/// </summary>
		private static bool AttemptDestroy(ObjectRefInfo<V> refInfo, Action<V> onDestroy)
		{
			bool result = false;
			if (refInfo != null)
			{
				if (refInfo.refCount > 0)
				{
					AttemptDecrementRefCount(refInfo);
				}

				if (refInfo.refCount == 0)
				{
					Debug.Assert(refInfo.data != null, "Attempting to Destroy NULL data in Object Cache");
					if (onDestroy != null)
					{
						onDestroy(refInfo.data);
					}
					else
					{
						GameObject.Destroy(refInfo.data);
					}
					result = true;
				}
			}
			return result;
		}
		
		private void OnObjectRemoved(ObjectRefInfo<V> refInfo)
		{
			// Runs when the LRU cache drops an entry. An entry that is still referenced is
			// not destroyed and only triggers the assert.
			bool bRemoved = (refInfo.refCount == 0) && AttemptDestroy(refInfo, _onDestroy);
			if (!bRemoved)
			{
				string errorStr = string.Format( "Unable to Destroy Data from Object Cache!\n{0}\nrefcount={1}\nHashCode: {2}",
													refInfo.data.name, refInfo.refCount, refInfo.GetHashCode() );
				Debug.Assert(bRemoved, errorStr );
			}				
		}
	}
}
