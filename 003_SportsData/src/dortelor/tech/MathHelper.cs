using System;

namespace dortelor.tech
{
	public static class MathHelper
	{
		// I find this more concisely useful than the one provided by Math.
		// Even if the checks are a little redundant to a conditional.
		public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
		{
			if (val.CompareTo(min) < 0) return min;
			else if (val.CompareTo(max) > 0) return max;
			else return val;
		}

		public static int RoundToInt(float val)
		{
			// Rounds half up: 2.5 gives 3, and -2.5 gives -2.
			return (int)Math.Floor(val + 0.5f);
		}

		public static float Lerp(float x, float y, float a)
		{
			// interpolation
			return x + (y - x) * a;
		}
	}
}
