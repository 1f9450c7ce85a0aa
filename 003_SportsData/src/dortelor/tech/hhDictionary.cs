using System.Collections.Generic;

namespace dortelor.tech
{
	/// <summary>
	/// A Dictionary that Json.NET reads and writes as a plain JSON object. get(key) and getValue(key)
	/// give default(V) for a missing key; get with a default and getOrCreate are the IDictionaryExt
	/// extensions.
	/// </summary>
	public class hhDictionary<K, V> : Dictionary<K, V>
	{
		public hhDictionary()
		{
		}

		/// <summary>
		/// Copies the entries; the values themselves are shared with the source.
		/// </summary>
		public hhDictionary(IDictionary<K, V> source)
			: base(source)
		{
		}

		/// <summary>
		/// The value under key, or default(V) (null, 0) when the key is missing.
		/// </summary>
		public V get(K key)
		{
			return getValue(key);
		}

		/// <summary>
		/// The value under key, or default(V) (null, 0) when the key is missing.
		/// </summary>
		public V getValue(K key)
		{
			V value;
			TryGetValue(key, out value);
			return value;
		}
	}
}
