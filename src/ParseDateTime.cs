/*
 * Turns text into a DateTime, either from a string holding a DateTime binary value or from a
 * fixed-position timestamp ending in a ±HH:MM offset, using the binary fallback when the text is
 * null or empty.
 */
using System;

public class ParseDateTime
{
    public static DateTime GetDate(string  binaryDate)
    {
        return DateTime.FromBinary(Convert.ToInt64(binaryDate));
    }
    public static DateTime GetDate(string  dateText,string  fallbackBinaryDate)
    {
        if (string.IsNullOrEmpty(dateText))
            return DateTime.FromBinary(Convert.ToInt64(fallbackBinaryDate));
        // Fields are read at fixed character positions, so the text must follow the
        // yyyy-MM-ddTHH:mm:ss layout exactly.
        int year = Convert.ToInt32(dateText.Substring(0, 4));
        int month = Convert.ToInt32(dateText.Substring(5, 2));
        int day = Convert.ToInt32(dateText.Substring(8, 2));
        int hour = Convert.ToInt32(dateText.Substring(11, 2));
        int minute = Convert.ToInt32(dateText.Substring(14, 2));
        int second = Convert.ToInt32(dateText.Substring(17, 2));
        // Only the offset's hour digits are read; the offset's minutes are not used.
        int offsetHours = Convert.ToInt32(dateText.Substring(dateText.Length - 5, 2));
        bool offsetNegative = dateText.Substring(dateText.Length - 6, 1).Equals("-");
        DateTime dateTime = new DateTime(year, month, day, hour, minute, second);
        // Applying the opposite of the offset's sign gives the equivalent UTC clock time, so
        // "2020-01-02T03:04:05+02:00" becomes 01:04:05, although the returned Kind is Unspecified.
        return dateTime.AddHours(offsetHours * (offsetNegative ? 1 : -1));
    }
}
