/*
 * Adds or subtracts time spans, returning DateTime.MinValue or MaxValue instead of throwing when
 * the result leaves the valid range, and picks the earlier of two dates.
 */
using System;

public static class DateTimeExtensions
{
    public static DateTime SafeSubtract(this DateTime self, TimeSpan timeSpan)
    {
        try
        {
            return self.Subtract(timeSpan);
        }
        catch (ArgumentOutOfRangeException)
        {
            // Example: MinValue minus one day falls below the range, so MinValue is returned;
            // subtracting a negative span overflows upward, giving MaxValue.
            return (timeSpan.TotalMilliseconds >= 0) ? DateTime.MinValue : DateTime.MaxValue;
        }
        catch (Exception e)
        {
			throw e;
        }
    }

    public static DateTime SafeAdd(this DateTime self, TimeSpan timeSpan)
    {
        try
        {
            return self.Add(timeSpan);
        }
        catch (ArgumentOutOfRangeException)
        {
            return (timeSpan.TotalMilliseconds >= 0) ? DateTime.MaxValue : DateTime.MinValue;
        }
        catch (Exception e)
        {
			throw e;
        }
    }

    /// <summary>
    /// The earlier of the two dates.
    /// </summary>
    public static DateTime Min(this DateTime self, DateTime other)
    {
        return self < other ? self : other;
    }
}
