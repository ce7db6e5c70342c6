/*
 * Works out the next 23:00 cutoff, or a time ten seconds from now when the testing flag for a
 * shorter daily-login time is set.
 */
using System;

public class PeriodOfTime
{
	private static DateTime GetNextDateTime(DateTime _dateTime)
	{
		DateTime result = new DateTime(_dateTime.Year, _dateTime.Month, _dateTime.Day, 23, 0, 0);
		// The comparison uses the current UTC time, not the input. For example, a call at 23:30
		// UTC with today's date returns 23:00 tomorrow.
		if (DateTime.UtcNow > result)
		{
			result = result.AddDays(1.0);
		}
		return result;
	}

	public static DateTime GetEveningDateTime(DateTime _dateTime)
	{
		return GetNextDateTime(_dateTime);
	}

	public static DateTime GetEveningDateTime()
	{
		if (Singleton<Testing>.Instance != null && Singleton<Testing>.Instance.dailyLoginShorterTime)
		{
			return DateTime.UtcNow.AddSeconds(10.0);
		}
		return GetNextDateTime(DateTime.UtcNow);
	}
}
