using System;

/// <summary>
/// Stands in for Java's <c>System.currentTimeMillis()</c>.
/// </summary>
public static class DateTimeHelperClass
{
    /// <summary>
    /// Milliseconds since 1 January 1970 UTC.
    /// </summary>
    public static long CurrentUnixTimeMillis()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
