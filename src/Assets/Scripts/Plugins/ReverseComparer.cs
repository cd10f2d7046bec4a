/*
 * Swaps the wrapped comparer's arguments, so a sort with it runs in descending order.
 */
using System.Collections.Generic;

public class ReverseComparer<T> : IComparer<T>
{
    private IComparer<T> comparer;

    public ReverseComparer(IComparer<T> comparer)
    {
        this.comparer = comparer;
    }

    public int Compare(T x, T y)
    {
        return comparer.Compare(y, x);
    }
}
