/*
 * Generic min, max and clamp for any type implementing IComparable<T>, checking for null arguments
 * first; for value types these null checks are always false.
 */
using System;

public class MathUtility
{
    #region External
    
    /// <summary>
    /// When the two values compare equal, b is returned.
    /// </summary>
    public static T Min<T>(T a, T b) where T : IComparable<T>
    {
        if (a == null)
        {
            throw new ArgumentNullException("a");
        }
        if (b == null)
        {
            throw new ArgumentNullException("b");
        }
        return a.CompareTo(b) >= 0 ? b : a;
    }
    
    /// <summary>
    /// Scans left to right and replaces the current pick only when a value is strictly smaller, so
    /// ties keep the earliest element. A single-element array returns that element.
    /// </summary>
    public static T Min<T>(params T[] args) where T : IComparable<T>
    {
        if (args == null)
        {
            throw new ArgumentNullException("args");
        }
        if (args.Length == 0)
        {
            throw new ArgumentException("'args' cannot cannot have a length of 0");
        }
        T t = args[0];
        for (int i = 1; i < args.Length; i++)
        {
            if (t.CompareTo(args[i]) > 0)
            {
                t = args[i];
            }
        }
        return t;
    }

    public static T Max<T>(T a, T b) where T : IComparable<T>
    {
        if (a == null)
        {
            throw new ArgumentNullException("a");
        }
        if (b == null)
        {
            throw new ArgumentNullException("b");
        }
        // When the two values compare equal, b is returned.
        return a.CompareTo(b) > 0 ? a : b;
    }

    public static T Max<T>(params T[] args) where T : IComparable<T>
    {
        if (args == null)
        {
            throw new ArgumentNullException("args");
        }
        if (args.Length == 0)
        {
            throw new ArgumentException("'args' cannot cannot have a length of 0");
        }
        T t = args[0];
        for (int i = 1; i < args.Length; i++)
        {
            if (t.CompareTo(args[i]) < 0)
            {
                t = args[i];
            }
        }
        return t;
    }

    /// <summary>
    /// Bounds given in the wrong order are swapped first; e.g. Clamp(15, 10, 0) treats the range as
    /// 0..10 and returns 10, and Clamp(5, 10, 0) returns 5.
    /// </summary>
    public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
    {
        if (value == null)
        {
            throw new ArgumentNullException("value");
        }
        if (min == null)
        {
            throw new ArgumentNullException("min");
        }
        if (max == null)
        {
            throw new ArgumentNullException("max");
        }

        if (min.CompareTo(max) > 0)
        {
            var t = min;
            min = max;
            max = t;
        }

        return value.CompareTo(min) < 0 ? min : value.CompareTo(max) > 0 ? max : value;
    }

    #endregion
}
