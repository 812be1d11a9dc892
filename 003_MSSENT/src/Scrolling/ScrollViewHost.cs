/*
 * Pairs a ScrollViewer with a collection-changed handler as two separately stored references
 * behind get/set methods; no checks or call order are enforced, and both start null.
 */
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows;
using CollectionExtensions;

namespace Scrolling
{
    internal class ScrollViewHost
    {
        ScrollViewer _scrollViewer;
        NotifyCollectionChangedEventHandler _handlerCache;
        public ScrollViewer GetViewer()
        {
            return _scrollViewer;
        }
        public void SetViewer(ScrollViewer value)
        {
            _scrollViewer = value;
        }
        public NotifyCollectionChangedEventHandler GetChangeHandler()
        {
            return _handlerCache;
        }
        /// <summary>
        /// Replaces any earlier handler; the handler is only stored here, not subscribed to any
        /// collection.
        /// </summary>
        public void SetChangeHandler(NotifyCollectionChangedEventHandler value)
        {
            _handlerCache = value;
        }
    }
}
