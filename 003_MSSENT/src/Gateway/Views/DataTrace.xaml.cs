using System.Collections;
using System.Windows;
using System.Windows.Controls;
using MS.SENT.Gateway.MVVM;

namespace MS.SENT.Gateway.Views
{
    /// <summary>
    /// Shows a list of messages in a grid; with AutoScroll on it follows the last row.
    /// </summary>
    public partial class DataTrace : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(DataTrace));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the grid moves to the last row as items are added.
        /// </summary>
        public bool AutoScroll
        {
            get { return ScrollBehavior.GetAutoScrollToEnd(this); }
            set { ScrollBehavior.SetAutoScrollToEnd(this, value); }
        }

        /// <summary>
        /// Gets the grid's rows as shown, for the save commands.
        /// </summary>
        public DevExpress.Data.DataController DataController => gridControl.DataController;

        public DataTrace()
        {
            InitializeComponent();
        }
    }
}
