/*
 * Holds a single double-valued game quantity that callers raise and lower. Reads return it capped
 * at MAX_RESOURCE_VALUE, and a binary save stores it as one raw double. Static helpers turn large
 * numbers into short strings in suffix, scientific or engineering form, chosen by FormatNumber.
 * Another helper turns a TimeSpan into a colon-separated clock string.
 */
using System.IO;
using System.Collections.Generic;
using System;

public class Resource
{
    public const double MAX_RESOURCE_VALUE = 2E9;
    double resourceValue;
    /// <summary>
    /// Suffix for each power of 1000, indexed by how many times FormatNumberNormalNotation divided
    /// by 1000; index 0 is the empty suffix for values under 1000.
    /// </summary>
    static readonly List<string> numberAbbreviations = new List<string>
    {"", "K", "M", "B", "T", "Qa", "Qu", "Sx", "Sp", "Oc", "No", "De", "Ud", "Dd",
    "Tr", "Qad", "Qud", "Sxd", "Spd", "Od", "Nov", "Vg", "Ce", "Un", "Du", "Trc", "Dc", "Und"};

    public const string NUMERICAL_NORMAL_FORMAT = "{0:0.##}{1}";
    public const string E_SCIENTIFIC_FULL_FORMAT = "{0:0.##e0}";
    public const string E_SCIENTIFIC_SHORT_FORMAT = "{0:0.##}";
    public const string E_ENGINEERING_FULL_FORMAT = "{0:0.##}e{1}";
    public const string E_ENGINEERING_SHORT_FORMAT = "{0:0.##}";

    public const string TIME_SPAN_DAYS_FORMAT = @"{0}.{1:00}:{2:00}:{3:00}";
    public const string TIME_SPAN_HOURS_FORMAT = @"{0:#0}:{1:00}:{2:00}";
    public const string TIME_SPAN_MINUTES_FORMAT = @"{0:#0}:{1:00}";
    public const string TIME_SPAN_SECONDS_FORMAT = @"{0:#0}";

    public const short TIME_SPAN_FULL = 2;
    public const short TIME_SPAN_HOURS = 1;
    public const short TIME_SPAN_DEFAULT = 0;

    public Resource()
    {
        resourceValue = 0;
    }

    public void increase(double amount)
    {
        resourceValue += amount;
        // A NaN result, such as infinity plus negative infinity, resets the value to 0 instead of
        // keeping NaN.
        if (double.IsNaN(resourceValue))
            resourceValue = 0;
    }

    public void decrease(double amount)
    {
        resourceValue -= amount;
        if (double.IsNaN(resourceValue))
            resourceValue = 0;
    }

    public double GetVal()
    {
        // Only the read is capped: the stored value can pass MAX_RESOURCE_VALUE and keep growing,
        // and GetVal returns 2E9 for anything at or above it.
        if (resourceValue < MAX_RESOURCE_VALUE)
            return resourceValue;
        return MAX_RESOURCE_VALUE;
    }

    public static double Sum(double a, double b)
    {
        double c = a + b;
        if (double.IsNaN(c))
            c = 0;
        return c;
    }

    public static string FormatNumberNormalNotation(double num)
    {
        if (double.IsInfinity(num))
            return num.ToString();
        int i = 0;
        // Divides by 1000 until under 1000, counting steps; 1,234,567 becomes 1.234567 after two
        // steps and prints as "1.23M". Negative numbers never enter the loop and print with no
        // suffix.
        while (num >= 1000)
        {
            num = num / 1000;
            i++;
        }
        if (i < numberAbbreviations.Count)
            return String.Format(NUMERICAL_NORMAL_FORMAT, num, numberAbbreviations[i]);
        // More steps than the table has suffixes fall back to the "TN" suffix.
        return String.Format(NUMERICAL_NORMAL_FORMAT, num, "TN");
    }

    public static string FormatNumberEScientificNotation(double num)
    {
        if (double.IsInfinity(num))
            return num.ToString();
        // Values from just under 1000 upward use exponent form, so 1234.5 prints as "1.23e3";
        // smaller ones print with up to two decimals.
        if (num > 999.999999999)
            return String.Format(E_SCIENTIFIC_FULL_FORMAT, num);
        return String.Format(E_SCIENTIFIC_SHORT_FORMAT, num);
    }

    public static string FormatNumberEEngineeringNotation(double num)
    {
        if (double.IsInfinity(num))
            return num.ToString();
        int i = 0;
        while (num >= 1000)
        {
            num = num / 1000;
            // The exponent grows by 3 per division, so it is always a multiple of 3; 1,234,567
            // prints as "1.23e6", while values under 1000 get no exponent.
            i += 3;
        }
        if (i > 0)
            return String.Format(E_ENGINEERING_FULL_FORMAT, num, i);
        return String.Format(E_ENGINEERING_SHORT_FORMAT, num);
    }


    public static string FormatNumber(double num, ushort eNotation)
    {
        // 1 selects scientific and 2 engineering; any other value, including 0, falls through to
        // the suffix form.
        switch (eNotation)
        {
            case 1:
                return FormatNumberEScientificNotation(num);
            case 2:
                return FormatNumberEEngineeringNotation(num);
        }
        return FormatNumberNormalNotation(num);
    }

    public static string FormatTimeSpan(TimeSpan ts, short startFormatFrom = TIME_SPAN_DEFAULT)
    {
        // startFormatFrom forces leading fields: TIME_SPAN_FULL always shows days and
        // TIME_SPAN_HOURS shows at least hours. For 5 minutes 7 seconds the default gives "5:07",
        // TIME_SPAN_HOURS gives "0:05:07" and TIME_SPAN_FULL gives "0.00:05:07".
        if ((ts.Days == 0 && startFormatFrom != TIME_SPAN_FULL))
        {
            if (ts.Hours == 0 && startFormatFrom != TIME_SPAN_HOURS)
            {
                if (ts.Minutes == 0)
                    return String.Format(TIME_SPAN_SECONDS_FORMAT, ts.Seconds);
                else
                    return String.Format(TIME_SPAN_MINUTES_FORMAT, ts.Minutes, ts.Seconds);
            }
            else
                return String.Format(TIME_SPAN_HOURS_FORMAT, ts.Hours, ts.Minutes, ts.Seconds);
        }
        else
            return String.Format(TIME_SPAN_DAYS_FORMAT, ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
    }

    public void reset()
    {
        resourceValue = 0;
    }

    public void Save(BinaryWriter writer)
    {
        // Writes exactly one double; Load must read the same single value at the same position in
        // the stream.
        writer.Write(resourceValue);
    }

    public void Load(BinaryReader reader, int saveVer)
    {
        resourceValue = reader.ReadDouble();
    }
}
