using System;

public static class TimeUtilities
{
    /// <summary>
    /// The current local time as yyyyMMddHHmmssfff (e.g. "20240315143005123"): digits only, so
    /// it can go into keys and file names, and it sorts in time order.
    /// </summary>
    public static string GetTimeStamp()
    {
        return DateTime.Now.ToString("yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture);
    }
}
