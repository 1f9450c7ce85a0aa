using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace dortelor.tech.ObjectPool
{
	/// <summary>
	/// ObjectPool's calls in the form the scripts write them: prefab.Spawn(), view.Recycle().
	/// </summary>
	public static class ObjectPoolExtensions
	{
		public static T Spawn<T>(this T prefab) where T : Component
		{
			return ObjectPool.Spawn(prefab);
		}

		public static void Recycle<T>(this T obj) where T : Component
		{
			ObjectPool.Recycle(obj);
		}

		/// <summary>
		/// The objects handed out from the prefab's pool, then the idle pooled objects of its type.
		/// </summary>
		public static List<T> GetAllOfType<T>(T prefab) where T : Component
		{
			List<T> result = ObjectPool.PrefabLookup.Where(kvp => kvp.Value == prefab).Select(kvp => kvp.Key as T).ToList();
			result.AddRange(ObjectPool.GetAllOfType<T>());
			return result;
		}
	}
}
