using System;
using System.Collections.Generic;

namespace SportsData
{
	/// <summary>
	/// Exception thrown when a specific key was expected to exist but was not found.
	/// </summary>
	public class BetterKeyNotFoundException<TKey> : KeyNotFoundException
	{
		public TKey Key { get; private set; }

		/// <summary>
		/// Keeps the offending key for callers that catch this exception.
		/// </summary>
		public BetterKeyNotFoundException(TKey key, string message) : base( message, null)
		{
			Key = key;
		}
		public BetterKeyNotFoundException(TKey key, string message, System.Exception innerException) : base( message, innerException )
		{
			Key = key;
		}
	}

	/// <summary>
	/// Exception thrown when an argument needs to throw an exception outside an indexer call( or when this exception isn't appropriate)
	/// </summary>
	public class BetterArgumentException<TKey> : ArgumentException
	{
		public TKey Key { get; private set; }

		/// <summary>
		/// The cast selects the (message, inner) overload rather than the (message, paramName) one.
		/// </summary>
		public BetterArgumentException(TKey key, string message) : base(message, (System.Exception)null)
		{
			Key = key;
		}
		public BetterArgumentException(TKey key, string message, System.Exception innerException) : base(message, innerException)
		{
			Key = key;
		}
	}
}
