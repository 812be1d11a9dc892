/*
 * Holds, for one auto-scrolled control, the ScrollViewer found in its visual tree and the
 * collection-changed delegate that was hooked, so that the same delegate can later be unhooked
 * from the items source.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace AutoScrollSupport
{
    internal class ScrollViewerHandler
    {
        private ScrollViewer viewer;
        private NotifyCollectionChangedEventHandler collectionChangedHandler;

        public ScrollViewer GetViewer()
        {
            return viewer;
        }

        public void SetViewer(ScrollViewer value)
        {
            viewer = value;
        }

        public NotifyCollectionChangedEventHandler GetCollectionChangedHandler()
        {
            return collectionChangedHandler;
        }

        public void SetCollectionChangedHandler(NotifyCollectionChangedEventHandler value)
        {
            collectionChangedHandler = value;
        }
    }
}
