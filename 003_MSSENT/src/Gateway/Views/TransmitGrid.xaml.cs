/*
 * Exposes remove, copy and add commands as dependency properties for a grid; the Delete key and a
 * menu item both pass the grid's focused row to the remove command, and nothing happens when no
 * remove command is bound.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MS.SENT.Gateway.Views
{
    /// <summary>
    /// Interaction logic for TransmitGrid.xaml
    /// </summary>
    public partial class TransmitGrid : UserControl
    {
        public ICommand RemoveCmd { get => (ICommand)GetValue(RemoveCmdProperty); set => SetValue(RemoveCmdProperty, value); }
        public static readonly DependencyProperty RemoveCmdProperty = DependencyProperty.Register(nameof(RemoveCmd), typeof(ICommand), typeof(TransmitGrid));

        public ICommand CopyCmd { get => (ICommand)GetValue(CopyCmdProperty); set => SetValue(CopyCmdProperty, value); }
        public static readonly DependencyProperty CopyCmdProperty = DependencyProperty.Register(nameof(CopyCmd), typeof(ICommand), typeof(TransmitGrid));

        public ICommand AddCmd { get => (ICommand)GetValue(AddCmdProperty); set => SetValue(AddCmdProperty, value); }
        public static readonly DependencyProperty AddCmdProperty = DependencyProperty.Register(nameof(AddCmd), typeof(ICommand), typeof(TransmitGrid));

        public TransmitGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handled on the whole control, so Delete acts while focus is anywhere inside it.
        /// </summary>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Delete)
            {
                RemoveCmd?.Execute(gridControl.GetFocusedRow());
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            RemoveCmd?.Execute(gridControl.GetFocusedRow());
        }
    }
}
