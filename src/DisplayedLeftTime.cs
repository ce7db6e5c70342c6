/*
 * Formats a duration given in seconds as text in four styles: fixed two-digit hours, minutes and
 * seconds; bracketed with leading zero units dropped; whole minutes only; or compact with zero
 * units left out. Each public method converts through TimeSpan.FromSeconds, and the first two
 * share the padded helpers.
 */
using System;
using UnityEngine;

public class DisplayedLeftTime : MonoBehaviour
{
    static string Hours(TimeSpan time) {
        // Days fold into the hour count, so 90000 seconds (1 day 1 hour) gives "25", not "01".
        return (time.Days * 24 + time.Hours).ToString().PadLeft(2, '0');
    }
    static string Seconds(TimeSpan time)
    {
        return time.Seconds.ToString().PadLeft(2, '0');
    }

    static string Minutes(TimeSpan time)
    {
        return time.Minutes.ToString().PadLeft(2, '0');
    }

    public static string WithoutSquareBrackets(float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        return Hours(t) + "h" + Minutes(t) + "m" + Seconds(t) + "s";
    }

    public static string WithSquareBrackets(float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        // For example, 59 seconds gives "[59s]" and 61 seconds gives "[01m01s]".
        if (t.Days == 0 && t.Hours == 0 && t.Minutes == 0)
        {
            return "[" + Seconds(t) + "s]";
        }
        if (t.Days == 0 && t.Hours == 0)
        {
            return "[" + Minutes(t) + "m" + Seconds(t) + "s]";
        }
        return "[" + Hours(t) + "h" + Minutes(t) + "m" + Seconds(t) + "s]";
    }

    public static string WithoutSquareBracketsAndWithoutZerosOnlyMinutes(float seconds)
    {
        // Convert.ToInt32 rounds to the nearest value, so 89 seconds becomes 89.25/60 ≈ 1.49 and
        // gives "1m", while 90 seconds gives "2m".
        return Convert.ToInt32(TimeSpan.FromSeconds(seconds + 0.25f).TotalMinutes).ToString() + "m";
    }

    public static string WithoutSquareBracketsAndWithoutZeros(float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(seconds + 0.25f);
        string days = (t.Days == 0 ? string.Empty : t.Days.ToString() + "d");
        string hours = (t.Hours == 0 ? string.Empty : t.Hours.ToString() + "h");
        string minutes = (t.Minutes == 0 ? string.Empty : t.Minutes.ToString() + "m");
        string secs = (t.Seconds == 0 ? string.Empty : t.Seconds.ToString() + "s");
        // Any input at or below 0.75 seconds, including zero and negative values, returns "1s"
        // instead of an empty string.
        if (t.TotalSeconds <= 1d) {
            return "1s";
        }
        return days + hours + minutes + secs;
    }
}
