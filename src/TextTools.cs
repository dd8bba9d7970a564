using System;
public static class TextTools
{
		
	public static string ToPlace(int i)
	{
		if (i == 0)
		{
			return "1st";
		}		
		if (i == 1)
		{
			return "2nd";
		}
		if (i == 2)
		{
			return "3rd";
		}
		return (i + 1) + "th";
	}

		
	public static string ToTime(TimeSpan timeSpan)
	{
		return string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
	}
}
