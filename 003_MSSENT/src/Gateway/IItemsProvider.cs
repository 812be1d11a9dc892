using System.Collections.Generic;

namespace MS.SENT.Gateway
{
    /// <summary>
    /// Hands out a list's items a range at a time.
    /// </summary>
    public interface IItemsProvider<T>
    {
        int FetchCount();

        IList<T> FetchRange(int startIndex, int count);
    }
}
