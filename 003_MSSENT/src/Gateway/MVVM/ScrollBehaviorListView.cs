/*
 * Provides the same AutoScrollToEnd behavior for a ListView, but scrolls its inner ScrollViewer to
 * the bottom instead of moving a table row. Enabling finds the ScrollViewer, stores a handler in a
 * static dictionary and hooks that handler to an observable items source. A watch on ItemsSource
 * hooks each new source and scrolls to the bottom. Disabling removes the watch, unhooks the
 * handler and moves the view slightly upward.
 */
using AutoScrollSupport;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MS.SENT.Gateway.MVVM
{
    public class ScrollBehaviorListView
    {
        /// <summary>
        /// Holds one entry per ListView, made once and kept, so that the unhook finds the delegate
        /// that was hooked.
        /// </summary>
        private static Dictionary<ListView, ScrollViewerHandler> scrollViewer = new Dictionary<ListView, ScrollViewerHandler>();

        public static readonly DependencyProperty AutoScrollToEndProperty =
           DependencyProperty.RegisterAttached("AutoScrollToEnd", typeof(Boolean), typeof(ScrollBehaviorListView),
               new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnAutoScrollToEndChanged)));

        public static bool GetAutoScrollToEnd(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoScrollToEndProperty);
        }
        public static void SetAutoScrollToEnd(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoScrollToEndProperty, value);
        }
        /// <summary>
        /// Called only when the value really changes, so repeated true settings do not stack hooks.
        /// </summary>
        private static void OnAutoScrollToEndChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var listView = sender as ListView;
            bool change = (bool)e.NewValue;
            if (listView != null)
            {
                // Hook / unhook ItemsSource changed handler
                var propertyDescriptor = DependencyPropertyDescriptor.FromProperty(ListView.ItemsSourceProperty, typeof(ListView));
                if (propertyDescriptor != null)
                {
                    if (change)
                    {
                        // The state object carries the viewer that its handler scrolls; it is
                        // discarded when an entry for this ListView already exists.
                        var state = new ListScrollState();
                        state.Viewer = GetDescendantByType(listView, typeof(ScrollViewer)) as ScrollViewer;
                        if (state.Viewer != null)
                        {
                            if(!scrollViewer.ContainsKey(listView))
                            {
                                var handler = new ScrollViewerHandler();
                                handler.SetViewer(state.Viewer);
                                handler.SetCollectionChangedHandler(state.OnCollectionChanged);
                                scrollViewer.Add(listView, handler);
                            }
                        }
                        // The watch is added even when no ScrollViewer was found; Control_Changed
                        // then does nothing for this ListView.
                        propertyDescriptor.AddValueChanged(listView, Control_Changed);
                        INotifyCollectionChanged incc = listView.ItemsSource as INotifyCollectionChanged;
                        // Without a scroll viewer no entry was made, and nothing is hooked.
                        if (incc != null && scrollViewer.ContainsKey(listView))
                        {
                            incc.CollectionChanged += scrollViewer[listView].GetCollectionChangedHandler();
                        } 
                    }
                    else
                    {
                        propertyDescriptor.RemoveValueChanged(listView, Control_Changed);
                        INotifyCollectionChanged incc = listView.ItemsSource as INotifyCollectionChanged;
                        if (incc != null && scrollViewer.ContainsKey(listView))
                        {
                            incc.CollectionChanged -= scrollViewer[listView].GetCollectionChangedHandler();
                            // Moves the offset up by 2 from where it stands, for example from 120
                            // to 118.
                            scrollViewer[listView].GetViewer().ScrollToVerticalOffset(scrollViewer[listView].GetViewer().VerticalOffset - 2);
                        }
                    }
                    
                }
                
            }
        }
        /// <summary>
        /// Runs when ItemsSource is replaced: it hooks the new source if that source is observable
        /// and scrolls to the bottom right away.
        /// </summary>
        static void Control_Changed(object sender, EventArgs e)
        {
            var listView = sender as ListView;
            if (listView != null)
            {
                if (scrollViewer.ContainsKey(listView))
                {
                    var incc = listView.ItemsSource as INotifyCollectionChanged;
                    if (incc != null)
                    {
                        incc.CollectionChanged += scrollViewer[listView].GetCollectionChangedHandler();
                    }
                    scrollViewer[listView].GetViewer().ScrollToBottom();
                }
            }
        }

        /// <summary>
        /// Depth-first search returning the first element, the given one included, whose runtime
        /// type equals the given type exactly. ApplyTemplate runs on each FrameworkElement first so
        /// that templated children exist before the control is shown. Returns null when there is no
        /// match.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null) return null;
            if (element.GetType() == type) return element;
            Visual foundElement = null;
            if (element is FrameworkElement)
                (element as FrameworkElement).ApplyTemplate();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                    break;
            }
            return foundElement;
        }

        private sealed class ListScrollState
        {
            public ScrollViewer Viewer;

            /// <summary>
            /// Every change kind, including Remove and Reset, scrolls to the bottom.
            /// </summary>
            internal void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                Viewer.ScrollToBottom();
            }
        }
    }
}
