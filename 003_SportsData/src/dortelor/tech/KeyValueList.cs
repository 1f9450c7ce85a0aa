using System.Collections.Generic;

namespace dortelor.tech
{
	/// <summary>
	/// Key/value entries kept in the order added; unlike a dictionary, keys may repeat.
	/// </summary>
	public class KeyValueList<K, V> : List<KeyValuePair<K, V>>
	{
	}
}
