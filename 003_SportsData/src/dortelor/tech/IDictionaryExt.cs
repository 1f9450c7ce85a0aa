using System.Collections.Generic;

namespace dortelor.tech
{
	/// <summary>
	/// Lookups on any IDictionary that do not throw for a missing key. There is no one-argument get
	/// here: on a JObject it would clash with JTokenExt.get, so hhDictionary has its own.
	/// </summary>
	public static class IDictionaryExt
	{
		/// <summary>
		/// The value under key, or defaultValue when the key is missing. Nothing is added.
		/// </summary>
		public static V get<K, V>(this IDictionary<K, V> d, K key, V defaultValue)
		{
			V value;
			if (d.TryGetValue(key, out value))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// The value under key; a missing key is first stored with a new V (0 for numbers).
		/// </summary>
		public static V getOrCreate<K, V>(this IDictionary<K, V> d, K key) where V : new()
		{
			V value;
			if (!d.TryGetValue(key, out value))
			{
				value = new V();
				d[key] = value;
			}
			return value;
		}
	}
}
