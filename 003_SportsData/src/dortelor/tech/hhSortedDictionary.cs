using System.Collections.Generic;

namespace dortelor.tech
{
	/// <summary>
	/// A SortedDictionary that Json.NET reads and writes as a plain JSON object, iterating in key
	/// order. Lookups that may miss are the IDictionaryExt extensions.
	/// </summary>
	public class hhSortedDictionary<K, V> : SortedDictionary<K, V>
	{
		public hhSortedDictionary()
		{
		}

		/// <summary>
		/// Copies the entries; the values themselves are shared with the source.
		/// </summary>
		public hhSortedDictionary(IDictionary<K, V> source)
			: base(source)
		{
		}
	}
}
