/*
 * Provides an attached property that, when true on a DataTrace, keeps its table view on the last
 * row as its items change. Turning it on finds the control's ScrollViewer, records a per-trace
 * handler in a static dictionary, and hooks that handler to the current items source if that
 * source raises collection changes. A watch on ItemsSource hooks each replacement source and jumps
 * to the last row. Turning it off removes the watch and unhooks the handler from the current
 * source.
 */
using AutoScrollSupport;
using MS.SENT.Gateway.Views;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MS.SENT.Gateway.MVVM
{
    public class ScrollBehavior
    {
        /// <summary>
        /// Maps each trace to its handler; entries are made once and kept, so the delegate unhooked
        /// later is the same one that was hooked.
        /// </summary>
        private static Dictionary<DataTrace, ScrollViewerHandler> scrollViewer = new Dictionary<DataTrace, ScrollViewerHandler>();

        public static readonly DependencyProperty AutoScrollToEndProperty =
           DependencyProperty.RegisterAttached("AutoScrollToEnd", typeof(Boolean), typeof(ScrollBehavior),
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
        /// WPF calls this only when the value actually changes, so setting true twice does not add
        /// a second watch or hook.
        /// </summary>
        private static void OnAutoScrollToEndChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var trace = sender as DataTrace;
            bool change = (bool)e.NewValue;
            if (trace != null)
            {
                // Hook / unhook ItemsSource changed handler
                var propertyDescriptor = DependencyPropertyDescriptor.FromProperty(DataTrace.ItemsSourceProperty, typeof(DataTrace));
                if (propertyDescriptor != null)
                {
                    if (change)
                    {
                        // If the template has produced no ScrollViewer yet, no entry is made, and
                        // only the ItemsSource watch remains from enabling.
                        var scrollView = GetDescendantByType(trace, typeof(ScrollViewer)) as ScrollViewer;
                        if (scrollView != null)
                        {
                            // A trace that was enabled, disabled and enabled again reuses its
                            // first handler.
                            if (!scrollViewer.ContainsKey(trace))
                            {
                                var context = new TraceScrollContext();
                                context.Trace = trace;
                                var handler = new ScrollViewerHandler();
                                handler.SetViewer(scrollView);
                                handler.SetCollectionChangedHandler(context.OnCollectionChanged);
                                scrollViewer.Add(trace, handler);
                            }
                        }
                        propertyDescriptor.AddValueChanged(trace, Control_Changed);
                        INotifyCollectionChanged incc = trace.ItemsSource as INotifyCollectionChanged;
                        // Without a scroll viewer no entry was made, and nothing is hooked.
                        if (incc != null && scrollViewer.ContainsKey(trace))
                        {
                            incc.CollectionChanged += scrollViewer[trace].GetCollectionChangedHandler();
                        }
                    }
                    else
                    {
                        propertyDescriptor.RemoveValueChanged(trace, Control_Changed);
                        INotifyCollectionChanged incc = trace.ItemsSource as INotifyCollectionChanged;
                        if (incc != null && scrollViewer.ContainsKey(trace))
                        {
                            incc.CollectionChanged -= scrollViewer[trace].GetCollectionChangedHandler();
                            trace.tableView.MoveLastRow();
                        }
                    }

                }
                
            }
        }
        /// <summary>
        /// Runs when ItemsSource is replaced: it hooks the new source if that source is observable
        /// and moves to the last row straight away.
        /// </summary>
        static void Control_Changed(object sender, EventArgs e)
        {
            var trace = sender as DataTrace;
            if (trace != null)
            {
                if(scrollViewer.ContainsKey(trace))
                {
                    var incc = trace.ItemsSource as INotifyCollectionChanged;
                    if (incc != null)
                    {
                        incc.CollectionChanged += scrollViewer[trace].GetCollectionChangedHandler();
                    }
                    trace.tableView.MoveLastRow();
                }
            }
        }
        /// <summary>
        /// Depth-first search for the first element, the given one included, whose runtime type
        /// equals the given type exactly, so subclasses do not match. ApplyTemplate runs first so
        /// that a control not yet shown still has its templated children. Returns null when nothing
        /// matches.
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

        private sealed class TraceScrollContext
        {
            public DataTrace Trace;

            /// <summary>
            /// Any change kind, including Remove and Reset, moves to the last row.
            /// </summary>
            internal void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                Trace.tableView.MoveLastRow();
            }
        }
    }
}
