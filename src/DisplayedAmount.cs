/*
 * Abbreviates counts into short strings with the suffixes K, M and aa to ad, one per factor of
 * 1000, trimming each scaled value to three characters through ReplaceValue; a separate method
 * writes full numbers grouped with spaces.
 */
using System.Globalization;
using System;

public class DisplayedAmount
{
    public static string GetDisplayedAmount(ulong amount)
    {
        // Thresholds run from largest down, so each amount takes the highest suffix it reaches;
        // 1,500,000 scales to 1.5 and becomes "1.5M".
        if (amount >= 1000000000000000000)
            return ReplaceValue((Convert.ToDouble(amount) / 1000000000000000000).ToString()) + "ad";
        else if(amount >= 1000000000000000)
            return ReplaceValue((Convert.ToDouble(amount) / 1000000000000000).ToString()) + "ac";
        else if (amount >= 1000000000000)
            return ReplaceValue((Convert.ToDouble(amount) / 1000000000000 ).ToString()) + "ab";
        else if (amount >= 1000000000)
            return ReplaceValue((Convert.ToDouble(amount) / 1000000000 ).ToString()) + "aa";
        else if (amount >= 1000000)
            return ReplaceValue((Convert.ToDouble(amount) / 1000000).ToString()) + "M";
        else if (amount >= 1000)
            return ReplaceValue((Convert.ToDouble(amount) / 1000).ToString()) + "K";
        else
            return amount.ToString();
    }

    public static string GetDisplayedAmount(long amount)
    {
        return GetDisplayedAmount((ulong)amount);
    }

    public static string GetDisplayedAmountWithSpaces(long amount)
    {
        // The invariant culture's format is read-only, so it is cloned before the separator is
        // changed; 1234567 becomes "1 234 567".
        NumberFormatInfo numberFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        numberFormat.NumberGroupSeparator = " ";
        return amount.ToString("#,0", numberFormat);
    }
    
    private static string ReplaceValue(string value)
    {
        // The double was formatted in the current culture, which may use a comma as the decimal
        // separator.
        value = value.Replace(",", ".");
        if (value.Length < 3)
            return value;

        // Keeps three characters, so 12.345 gives "12." and 123.456 gives "123".
        value = value.Substring(0, 3);

        if (value[value.Length - 1] == '.')
            return value.Replace(".", string.Empty);

        // 1.05 truncates to "1.0", which leaves "1".
        return value.Replace(".0", string.Empty);
    }
}
