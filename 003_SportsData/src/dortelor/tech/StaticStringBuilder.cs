using System;
using System.Text;

namespace dortelor.tech
{
	/// <summary>
	/// One reused StringBuilder per thread, for building short strings (analytics event names)
	/// without a new builder each time. Init empties it, so take ToString before the next Init.
	/// </summary>
	public static class StaticStringBuilder
	{
		[ThreadStatic]
		private static StringBuilder builder;

		public static StringBuilder Init()
		{
			if (builder == null)
			{
				builder = new StringBuilder();
			}
			builder.Length = 0;
			return builder;
		}
	}
}
