using System;

/// <summary>
/// Countdown text for offers and timers.
/// </summary>
public static class TimeSpanFormatHelper
{
	/// <summary>
	/// "2d 05h" from a day up, "05:07:09" below a day, "07:09" below an hour; a negative span
	/// reads as zero.
	/// </summary>
	public static string Format(TimeSpan span)
	{
		if (span < TimeSpan.Zero)
		{
			span = TimeSpan.Zero;
		}

		if (span.Days > 0)
		{
			return string.Format("{0}d {1:00}h", span.Days, span.Hours);
		}
		if (span.Hours > 0)
		{
			return string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
		}
		return string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
	}
}
