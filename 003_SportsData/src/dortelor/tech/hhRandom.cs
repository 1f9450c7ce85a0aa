using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;

namespace dortelor.tech
{
	/// <summary>
	/// Seeded Wichmann-Hill generator: three small multiplicative congruential generators whose
	/// outputs are added modulo 1. The whole state is three ints (WHState), so GetState can be
	/// written as JSON and SetState replays the same draws from that point. Only the state field is
	/// serialized.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class hhRandom : IRandom
	{
		/// <summary>
		/// The three generator values; each stays between 1 and its modulus - 1.
		/// </summary>
		public class WHState : IRandom.State
		{
			public int s1;
			public int s2;
			public int s3;
		}

		private const int M1 = 30269;
		private const int M2 = 30307;
		private const int M3 = 30323;

		// Keeps generators made in the same clock tick apart.
		private static long created;

		[JsonProperty]
		private WHState state = new WHState();

		/// <summary>
		/// Seeded from the clock.
		/// </summary>
		public hhRandom()
		{
			Seed(DateTime.UtcNow.Ticks + Interlocked.Increment(ref created) * 7919);
		}

		/// <summary>
		/// The same seed always gives the same sequence.
		/// </summary>
		public hhRandom(int seed)
		{
			Seed(seed);
		}

		private void Seed(long seed)
		{
			// The seed is mixed first so that near seeds (1, 2, 3...) do not start with near draws.
			unchecked
			{
				ulong z = (ulong)seed + 0x9E3779B97F4A7C15UL;
				z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
				z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
				z ^= z >> 31;

				state.s1 = (int)(z % (M1 - 1)) + 1;
				z /= (M1 - 1);
				state.s2 = (int)(z % (M2 - 1)) + 1;
				z /= (M2 - 1);
				state.s3 = (int)(z % (M3 - 1)) + 1;
			}
		}

		/// <summary>
		/// One step of the three generators; a double in [0, 1).
		/// </summary>
		private double Sample()
		{
			state.s1 = (171 * state.s1) % M1;
			state.s2 = (172 * state.s2) % M2;
			state.s3 = (170 * state.s3) % M3;

			double r = state.s1 / (double)M1 + state.s2 / (double)M2 + state.s3 / (double)M3;
			return r - Math.Floor(r);
		}

		/// <summary>
		/// An int in [0, n); 0 when n is 0. A negative n gives an int in (n, 0]: callers pass
		/// counts that can come out below zero (TeamInfo's generated opponent record).
		/// </summary>
		public int Next(int n)
		{
			return (int)(Sample() * n);
		}

		/// <summary>
		/// An int in [min, max); the upper bound is excluded. min when both are equal.
		/// </summary>
		public int Next(int min, int max)
		{
			if (min > max)
			{
				throw new ArgumentOutOfRangeException("min", min, "min must not be above max " + max);
			}
			return min + (int)(Sample() * ((long)max - min));
		}

		/// <summary>
		/// A float in [0, 1).
		/// </summary>
		public float NextFloat()
		{
			float f = (float)Sample();
			// Doubles just below 1 round up to 1f.
			return f < 1f ? f : 0.99999994f;
		}

		/// <summary>
		/// A normally distributed value with mean mu and standard deviation sigma (Box-Muller, two
		/// draws per value).
		/// </summary>
		public double NextGauss(double mu, double sigma)
		{
			double u1 = 1.0 - Sample();
			double u2 = Sample();
			double z = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
			return mu + sigma * z;
		}

		/// <summary>
		/// Draws n keys, each with probability weight / sum of weights; keys may repeat. Keys with a
		/// weight of 0 or less are never drawn. For example {Gold:1, Silver:3} gives Silver three
		/// times in four.
		/// </summary>
		public IList<T> DiscretePDF<T>(IDictionary<T, int> pdf, int n = 1)
		{
			int total = 0;
			foreach (var kv in pdf)
			{
				if (kv.Value > 0)
				{
					total += kv.Value;
				}
			}
			if (total <= 0)
			{
				throw new ArgumentException("DiscretePDF needs at least one positive weight", "pdf");
			}

			var result = new List<T>(n);
			for (int i = 0; i < n; i++)
			{
				int x = Next(total);
				foreach (var kv in pdf)
				{
					if (kv.Value <= 0)
					{
						continue;
					}
					if (x < kv.Value)
					{
						result.Add(kv.Key);
						break;
					}
					x -= kv.Value;
				}
			}
			return result;
		}

		/// <summary>
		/// One item of the list, each equally likely. An empty list throws.
		/// </summary>
		public T Choice<T>(IList<T> items)
		{
			return items[Next(items.Count)];
		}

		/// <summary>
		/// n different items (by position) of the list in random order; the list is left as it is.
		/// </summary>
		public IList<T> ChooseN<T>(IList<T> items, int n)
		{
			if (n < 0 || n > items.Count)
			{
				throw new ArgumentOutOfRangeException("n", n, "cannot choose " + n + " of " + items.Count + " items");
			}

			var pool = new List<T>(items);
			var result = new List<T>(n);
			for (int i = 0; i < n; i++)
			{
				int j = i + Next(pool.Count - i);
				T picked = pool[j];
				pool[j] = pool[i];
				pool[i] = picked;
				result.Add(picked);
			}
			return result;
		}

		/// <summary>
		/// Removes one random item from the list and returns it. An empty list throws.
		/// </summary>
		public T TakeItem<T>(IList<T> items)
		{
			int i = Next(items.Count);
			T item = items[i];
			items.RemoveAt(i);
			return item;
		}

		/// <summary>
		/// Puts the list into random order in place (Fisher-Yates).
		/// </summary>
		public void Shuffle<T>(IList<T> items)
		{
			for (int i = items.Count - 1; i > 0; i--)
			{
				int j = Next(i + 1);
				T swap = items[i];
				items[i] = items[j];
				items[j] = swap;
			}
		}

		/// <summary>
		/// count different ints from low to high (both included) in random order; for example
		/// Permutation(0, 2, 3) gives 0, 1 and 2 in some order.
		/// </summary>
		public int[] Permutation(int low, int high, int count)
		{
			var values = new List<int>();
			for (int v = low; v <= high; v++)
			{
				values.Add(v);
			}
			var chosen = ChooseN(values, count);
			var result = new int[chosen.Count];
			chosen.CopyTo(result, 0);
			return result;
		}

		/// <summary>
		/// A copy of the current position; later draws do not change it.
		/// </summary>
		public IRandom.State GetState()
		{
			return new WHState { s1 = state.s1, s2 = state.s2, s3 = state.s3 };
		}

		/// <summary>
		/// Continues from a position taken with GetState (the values are copied). A null state
		/// leaves the generator where it is.
		/// </summary>
		public void SetState(IRandom.State newState)
		{
			if (newState == null)
			{
				return;
			}
			var wh = (WHState)newState;
			state.s1 = wh.s1;
			state.s2 = wh.s2;
			state.s3 = wh.s3;
		}
	}
}
