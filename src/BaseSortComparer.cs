using System.Collections.Generic;

/// <summary>
///     Base class to encapsulate comparing object members and handling null parameters.
/// </summary>
/// <typeparam name="T">Type of object you want to compare.</typeparam>
/// <remarks>
///     <para>Use as a base class for comparers over arbitrary object members.</para>
///     <para>Objects are considered to be Equal if both are null.</para>
///     <para>Object are considered less then the other if [0] is null and [1] is not null.</para>
///     <para>All else is delegated to the override of AreNonNullCompare.</para>
/// </remarks>
public abstract class BaseSortComparer<T> : IComparer<T>  {
    /// <summary>
    /// Called only when both arguments are non-null.
    /// </summary>
    protected abstract int AreNonNullCompare(T x, T y);

    #region IComparer<T> Members

    /// <summary>
    ///     Determines if two members of type T are equal and if not, how they geneally order.
    /// </summary>
    /// <param name="x">First object in the comparison.</param>
    /// <param name="y">Second object in the comparison.</param>
    /// <returns>
    ///     Zero (0) if both are null or both are equal;
    ///     Less Than Zero (-1) if only the first is null;
    ///     move than Zero (1) if only the first is not null;
    ///     otherwise undetermined.
    /// </returns>
    public int Compare(T x, T y) {
        int comparison;

        // Null sorts before any non-null value. For a non-nullable value type T these checks are
        // never true, so every call reaches AreNonNullCompare.
        if ( x == null && y == null
            ) {
            comparison = 0;
        } else if ( x == null
            ) {
            comparison = -1;
        } else if ( y == null
            ) {
            comparison = 1;
        } else {
            comparison = AreNonNullCompare(x, y);
        }

        return comparison;
    } // Compare<object>()
    #endregion
}
