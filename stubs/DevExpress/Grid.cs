// Stand-in for DevExpress's WPF grid (not served by any package registry): a WPF DataGrid with the
// members the Gateway program uses. The real DevExpress assemblies replace it.
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A grid of rows: WPF's DataGrid, with its view and data controller.
    /// </summary>
    public class GridControl : DataGrid
    {
        private TableView view;

        public GridControl()
        {
            DataController = new Data.DataController(this);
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
