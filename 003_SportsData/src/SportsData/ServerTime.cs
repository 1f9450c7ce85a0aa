/*
 * Supplies the game's current UTC time and helpers for counting time periods. ServerTime returns
 * either a time frozen by a FreezeGun or the local clock shifted by an offset derived from the
 * server's Unix time, and checks client timestamps against it. SportsTimeTicks wraps a DateTime
 * that serializes as ticks plus a readable string and compares with DateTime by ticks. SportsTime
 * counts days, weeks and spans from an adjustable epoch.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

using SportsData.Util;

namespace SportsData
{
	public class ServerTimeValidationException : Exception 
	{
		public ServerTimeValidationException() { }
		public ServerTimeValidationException(string message) : base(message) { }
		public ServerTimeValidationException(string message, Exception inner) : base(message, inner) { }
	}

	public static class ServerTime
	{
		/// <summary>
		/// While alive, it pins ServerTime to the given time; nested guns stack and the innermost
		/// wins. Disposal pops the top entry, so guns must be disposed in reverse order of
		/// creation, as nested using blocks do.
		/// </summary>
		public class FreezeGun : IDisposable
		{
			public FreezeGun(DateTime time)
			{
				ServerTime.overrideTimeStack.Push(time);
			}

			public void Dispose()
			{
				ServerTime.overrideTimeStack.Pop();
			}
		}

		private static bool useOverride
		{
			get { return overrideTimeStack.Count > 0; }
		}
		private static DateTime overrideTime
		{
			get { return overrideTimeStack.Peek(); }
		}
		private static Stack<DateTime> overrideTimeStack = new Stack<DateTime>();


		public static long clientTimeOffsetTicks = 0;

		public static long UtcNowTicks
		{
			get
			{ 
				// A frozen time ignores clientTimeOffsetTicks.
				return useOverride ? overrideTime.Ticks : DateTime.UtcNow.Ticks + ServerTime.clientTimeOffsetTicks; 
			}
		}

		public static DateTime UtcNow
		{
			get { return new DateTime(UtcNowTicks); }
		}

		/// <summary>
		/// Throws ServerTimeValidationException when ticks lie more than secondsTolerance after
		/// now; with validateTimeInPast the difference is made absolute, so times too far before
		/// now fail too. A tolerance of 30 gives 300,000,000 ticks. A client 40 seconds ahead then
		/// fails, while one 40 seconds behind passes unless validateTimeInPast is set.
		/// </summary>
		public static void ValidateClientTime(long ticks, double secondsTolerance, bool validateTimeInPast)
		{
			var nowUtc = UtcNowTicks;
			var delta = ticks - nowUtc;
			if (validateTimeInPast) {
				delta = Math.Abs (delta);
			}
			var timeoutInTicks = secondsTolerance * 1000 * TimeSpan.TicksPerMillisecond;
			if (delta > timeoutInTicks)
			{
				throw new ServerTimeValidationException (string.Format ("ticks: {0} utc: {1} delta:{2}, tolerance:{3}", ticks, nowUtc, delta, timeoutInTicks));
			}
		}
		public static void ValidateClientTime(DateTime time, double secondsTolerance, bool validateTimeInPast)
		{
			ValidateClientTime (time.Ticks, secondsTolerance, validateTimeInPast);
		}

		public static double ClientTimeToUnixTime()
		{
			return ToUnixTime(UtcNow);
		}

		public static double ToUnixTime(DateTime t)
		{
			return (t - epochTime).TotalSeconds;
		}

		private static DateTime epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private static DateTime serverTime;

		/// <summary>
		/// Sets clientTimeOffsetTicks to server minus local time so UtcNowTicks follows the server
		/// clock; a server 5 seconds ahead gives an offset of 50,000,000 ticks.
		/// </summary>
		public static void UpdateServerTime(double unixTime)
		{
			serverTime = epochTime.AddSeconds(unixTime);
			Debug.Log("ServerTime " + serverTime.ToLongDateString() + " " + serverTime.ToLongTimeString());
			clientTimeOffsetTicks = serverTime.Ticks - DateTime.UtcNow.Ticks;
			Debug.Log("Local Offset secs: " + TimeSpan.FromTicks(clientTimeOffsetTicks).TotalSeconds.ToString());
		}
	}

	/// <summary>
	/// Opt-in serialization writes only Ticks and utc. utc has no setter, so reading back restores
	/// the time from Ticks alone, with kind Utc.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public struct SportsTimeTicks 
	{
		private DateTime dt;

		/// <summary>
		/// A time built from raw ticks here has an unspecified kind, unlike one restored from JSON.
		/// </summary>
		public SportsTimeTicks(long ticks)
		{
			dt = new DateTime(ticks);
		}
		public SportsTimeTicks(DateTime dt)
		{
			this.dt = dt;
		}

		[JsonProperty]
		private long Ticks
		{
			get { return dt.Ticks; }
			set { dt = new DateTime(value, DateTimeKind.Utc); }
		}

		[JsonProperty]
		private string utc
		{
			get { return dt.ToString(); }
		}

		public DateTime DateTime
		{
			get { return dt; }
		}

		/// <summary>
		/// Lets two instances be subtracted as tick counts, as SportsTimeTicksComparator does.
		/// </summary>
		public static implicit operator long(SportsTimeTicks me)
		{
			return me.Ticks;
		}

		/// <summary>
		/// Comparisons use raw ticks and ignore DateTimeKind.
		/// </summary>
		public static bool operator >(SportsTimeTicks a, DateTime b)
		{
			return a.Ticks > b.Ticks;
		}
		public static bool operator <(SportsTimeTicks a, DateTime b)
		{
			return a.Ticks < b.Ticks;
		}

		public static bool operator >(DateTime a, SportsTimeTicks b)
		{
			return a.Ticks > b.Ticks;
		}
		public static bool operator <(DateTime a, SportsTimeTicks b)
		{
			return a.Ticks < b.Ticks;
		}

		public static bool operator >=(DateTime a, SportsTimeTicks b)
		{
			return a.Ticks >= b.Ticks;
		}
		public static bool operator <=(DateTime a, SportsTimeTicks b)
		{
			return a.Ticks <= b.Ticks;
		}

		public static bool operator >=(SportsTimeTicks a, DateTime b)
		{
			return a.Ticks >= b.Ticks;
		}
		public static bool operator <=(SportsTimeTicks a, DateTime b)
		{
			return a.Ticks <= b.Ticks;
		}
	}

	public static class SportsTime
	{
		/// <summary>
		/// Day, week and span counts are measured from this epoch unless SetSportsEpoch replaces
		/// it; the field is static, so a change affects every caller.
		/// </summary>
		private static DateTime SportsEpoch = new DateTime(2014, 6, 2, 20, 0, 0, DateTimeKind.Utc);

		public static void SetSportsEpoch(DateTime time){
			SportsEpoch = time;
		}

		public static int GetSportsWeek(DateTime now)
		{
			// Whole days divided by 7 with truncation: 15 days after the epoch is week 2, and
			// anything under 7 days before it is still week 0.
			return (now - SportsEpoch).Days / 7;
		}

		public static int GetSportsDay(DateTime now)
		{
			return (now - SportsEpoch).Days;
		}

		public static int GetSportsDayBlocks(DateTime now, int blockSize)
		{
			return (now - SportsEpoch).Days / blockSize;
		}

		public static int GetTimeSpansSinceSportsEpoch(DateTime time, TimeSpan span)
		{
			return GetTimeSpansSince(SportsEpoch, time, span);
		}

		/// <summary>
		/// Counts whole spans between start and now, truncating toward zero; 25 hours with a
		/// 12-hour span gives 2.
		/// </summary>
		public static int GetTimeSpansSince(DateTime start, DateTime now, TimeSpan span)
		{
			var delta = now - start;
			var spanCount = delta.Ticks / span.Ticks;
			return (int)spanCount;
		}

		/// <summary>
		/// Measured from start, not from the current time: span 0 of length one day gives one day.
		/// </summary>
		public static TimeSpan GetTimeUntilEndOfSpan(DateTime start, TimeSpan spanLength, int spanNumber)
		{
			var spanEndDate = GetEndOfSpan(start, spanLength, spanNumber);
			return spanEndDate - start;
		}

		/// <summary>
		/// Span n ends (n+1) lengths after start. So span 0 ends one length after start, and span n
		/// begins where span n-1 ends, n lengths after start.
		/// </summary>
		public static DateTime GetEndOfSpan(DateTime start, TimeSpan spanLength, int spanNumber)
		{
			var lengthOfIntervals = new TimeSpan((spanNumber + 1) * spanLength.Ticks);
			return start + lengthOfIntervals;
		}

		public static DateTime GetStartOfSpan(DateTime start, TimeSpan spanLength, int spanNumber)
		{
			return GetEndOfSpan(start, spanLength, spanNumber - 1);
		}

		public static bool IsTimeBetween(DateTime time, DateTime startTime, TimeSpan spanLength)
		{
			var endTime = startTime + spanLength;
			// Both ends are inclusive.
			return time >= startTime && time <= endTime;
		}

		public static bool IsTimeBefore(DateTime time, DateTime startTime)
		{
			return time < startTime;
		}
	}
}
