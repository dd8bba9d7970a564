/*
 * Formats numbers for display: ToPlace turns a zero-based index into a one-based ordinal, and
 * ToTime a span into hh:mm:ss.
 */
using System;
public static class TextTools
{
		
	public static string ToPlace(int i)
	{
		if (i % 10 == 0 && i % 100 != 10)
		{
			return (i + 1) + "st";
		}		
		if (i % 10 == 1 && i % 100 != 11)
		{
			return (i + 1) + "nd";
		}
		if (i % 10 == 2 && i % 100 != 12)
		{
			return (i + 1) + "rd";
		}
		return (i + 1) + "th";
	}

		
	public static string ToTime(TimeSpan timeSpan)
	{
		// Days are dropped, so 25 hours shows as 01:00:00.
		return string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
	}
}
