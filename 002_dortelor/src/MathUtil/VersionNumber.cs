using System;
using System.Collections.Generic;

namespace MathUtil
{
	/// <summary>
	/// A dotted version such as "4.4.2", compared part by part; missing parts count as 0 and a part
	/// that is not a number counts as 0.
	/// </summary>
	public class VersionNumber
	{
		private readonly int[] _parts;

		public VersionNumber(string version)
		{
			var parts = new List<int>();
			foreach (string token in (version ?? string.Empty).Split('.'))
			{
				int value;
				parts.Add(int.TryParse(token, out value) ? value : 0);
			}
			_parts = parts.ToArray();
		}

		private static int Compare(VersionNumber a, VersionNumber b)
		{
			int count = Math.Max(a._parts.Length, b._parts.Length);
			for (int i = 0; i < count; i++)
			{
				int x = i < a._parts.Length ? a._parts[i] : 0;
				int y = i < b._parts.Length ? b._parts[i] : 0;
				if (x != y)
					return x < y ? -1 : 1;
			}
			return 0;
		}

		public static bool operator >=(VersionNumber a, VersionNumber b)
		{
			return Compare(a, b) >= 0;
		}

		public static bool operator <=(VersionNumber a, VersionNumber b)
		{
			return Compare(a, b) <= 0;
		}

		public override string ToString()
		{
			return string.Join(".", _parts);
		}
	}
}
