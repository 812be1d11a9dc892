/*
 * Adds a Clear extension that empties a BlockingCollection by taking and discarding items one at a
 * time.
 */
using System.Collections.Concurrent;
using System.Windows.Controls;
using System.Windows;
using Scrolling;

namespace CollectionExtensions
{
    internal static class BlockingCollectionExtensions
    {
        public static void Clear<T>(this BlockingCollection<T> self)
        {

            // A null collection is tolerated, because the loop then never runs.
            while (self != null && self.Count > 0)
            {
                T _;
                self.TryTake(out _);
            }
        }
    }
}
