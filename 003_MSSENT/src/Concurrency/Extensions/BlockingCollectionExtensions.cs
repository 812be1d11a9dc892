/*
 * Empties a BlockingCollection by taking and discarding items until its count reaches zero.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace Concurrency.Extensions
{
    static class BlockingCollectionExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Clear<T>(this BlockingCollection<T> self)
        {
            // A null receiver returns silently instead of throwing.
            if (self == null)
                return;

            // TryTake without a timeout does not block, and an empty collection skips the loop.
            while (self.Count > 0)
                self.TryTake(out T _);
        }
    }
}
