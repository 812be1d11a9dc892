// Stand-in for DevExpress's WPF grid (not served by any package registry): a WPF DataGrid with the
// members the Gateway program uses. The real DevExpress assemblies replace it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A grid of rows: WPF's DataGrid, with its view and data controller. Like the real grid it
    /// takes collections that report several added items in one change, which WPF's own
    /// collection views refuse: it shows a copy of its ItemsSource that follows the changes.
    /// </summary>
    public class GridControl : DataGrid
    {
        public new static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(GridControl), new PropertyMetadata(null, OnItemsSourceChanged));

        private TableView view;
        private IList rows;

        public GridControl()
        {
            DataController = new Data.DataController(this);
        }

        public new IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the view that moves through the grid's rows
        /// </summary>
        public TableView View
        {
            get { return view; }
            set { view = value; if (view != null) view.Grid = this; }
        }

        /// <summary>
        /// Gets the rows as shown, for commands that take them
        /// </summary>
        public Data.DataController DataController { get; }

        /// <summary>
        /// Gets the row that has the focus, or null
        /// </summary>
        public object GetFocusedRow() => CurrentItem ?? SelectedItem;

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridControl)d;
            if (e.OldValue is INotifyCollectionChanged oldSource)
                oldSource.CollectionChanged -= grid.SourceCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged newSource)
                newSource.CollectionChanged += grid.SourceCollectionChanged;

            // The copy has the source's item type, so the columns are known before the first row.
            var itemType = e.NewValue?.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                ?.GetGenericArguments()[0] ?? typeof(object);
            grid.rows = e.NewValue == null ? null : (IList)Activator.CreateInstance(typeof(ObservableCollection<>).MakeGenericType(itemType));
            grid.Reload();
            grid.SetValue(ItemsControl.ItemsSourceProperty, grid.rows);
        }

        private void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && (e.NewStartingIndex < 0 || e.NewStartingIndex == rows.Count))
            {
                foreach (var item in e.NewItems)
                    rows.Add(item);
            }
            else
            {
                Reload();
            }
        }

        private void Reload()
        {
            rows?.Clear();
            if (rows != null)
                foreach (var item in ItemsSource)
                    rows.Add(item);
        }
    }

    /// <summary>
    /// The table view of a GridControl
    /// </summary>
    public class TableView : FrameworkElement
    {
        internal GridControl Grid { get; set; }

        /// <summary>
        /// Focuses the last row and scrolls it into view
        /// </summary>
        public void MoveLastRow()
        {
            var last = Grid?.Items.Cast<object>().LastOrDefault();
            if (last == null)
                return;
            Grid.CurrentItem = last;
            Grid.ScrollIntoView(last);
        }
    }
}

namespace DevExpress.Data
{
    /// <summary>
    /// Hands out a grid's rows with its filter and sort applied
    /// </summary>
    public class DataController
    {
        private readonly ItemsControl owner;

        public DataController(ItemsControl owner)
        {
            this.owner = owner;
        }

        public IList GetAllFilteredAndSortedRows()
        {
            ICollectionView view = owner.Items;
            return view.Cast<object>().ToList();
        }
    }
}

namespace DevExpress.Mvvm.Native
{
    using System;
    using System.Collections.Generic;

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
