/*
 * Code-behind for the gateway's main window, whose DataContext is a MainViewModel created before
 * the XAML components are built. On ContentRendered it reads GatewayCF.xml and restores the
 * selected interface, port, baud rate and hex or decimal number format, falling back to the first
 * item when a stored port or rate cannot be used. OnClosing writes those four values back to the
 * same file. Other handlers switch tabs, split the baud-rate lists by port type, resize the
 * console row, preselect a default rate when a combo box's items change, and feed test messages or
 * timeout reports into the view model.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shell;
using MS.SENT.Gateway.Models;

using SentApi;
using System.Windows.Data;
#endregion


namespace MS.SENT.Gateway
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            try
            {
                // Set before InitializeComponent so bindings find the view model already in place
                // as the components are created.
                DataContext = new MainViewModel();
                InitializeComponent();
                // A glass frame of zero removes the glass border, and a resize border of 10 gives
                // a 10-unit grip around the window's edges.
                var chrome = WindowChrome.GetWindowChrome(this);
                chrome.GlassFrameThickness = new Thickness(0);
                chrome.ResizeBorderThickness = new Thickness(10);
            }
            catch(Exception e)
            {

            }
        }

        private void MainWindow_DataGrid_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The preview event fires before the grid handles the press; each press toggles
            // ScrollToEnd, so two presses restore its earlier value.
            if (this.DataContext is MainViewModel model) model.ScrollToEnd = !model.ScrollToEnd;
        }

        private void Master_DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // TimeSpan columns show hours, minutes, seconds and milliseconds; for example 62.5
            // seconds appears as 00:01:02.500, and the backslashes escape the separators as
            // TimeSpan custom formats require.
            if (e.PropertyType == typeof(TimeSpan))
            {
                (e.Column as DataGridTextColumn).Binding.StringFormat = @"hh\:mm\:ss\.fff";
            }
        }

        private void InterfaceType_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        // The Configuration group's Common, Channel 1 and Channel 2 buttons.
        private void ShowTab(object sender, RoutedEventArgs e)
        {
            // Any sender other than the common or channel 1 button selects the channel 2 tab.
            tabs.SelectedItem = sender == commonButton ? settingsTab : sender == ch1Button ? channel1Tab : channel2Tab;
        }

        // The Settings tab lists the CAN rates and the RS232 rates apart, by their Display attribute's ResourceType.
        private void CanBaudRates_Filter(object sender, FilterEventArgs e) => e.Accepted = IsRateOf(e.Item, typeof(CAN));

        private void RsBaudRates_Filter(object sender, FilterEventArgs e) => e.Accepted = IsRateOf(e.Item, typeof(RS232));

        /// <summary>
        /// Casts the item to a name and enum pair and compares the ResourceType of the value's
        /// DisplayAttribute with the given port type.
        /// </summary>
        private static bool IsRateOf(object item, Type port) =>
            ((KeyValuePair<string, Enum>)item).Value.GetAttributeOfType<System.ComponentModel.DataAnnotations.DisplayAttribute>().ResourceType == port;

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The interface and baud rate are stored as list indices; the port is stored as
                // text, and only when one is selected.
                var newConfig = new SentApi.Configuration();
                newConfig.SelectedInterface = this.interfaceType_ComboBox.SelectedIndex;
                newConfig.SelectedBaudRate = this.baudRate_ComboBox.SelectedIndex;
                if (this.port_ComboBox.SelectedValue != null)
                    newConfig.SelectedPort = this.port_ComboBox.SelectedValue.ToString();
                // Only Format.Hex is stored as true; every other format is stored as false, which
                // loading restores as decimal.
                newConfig.UseHex = Enviroment.Current.Format == Format.Hex;
                ConfigurationManager.SaveConfig(newConfig, "GatewayCF.xml");
            }
            catch
            {
            }
            finally
            {
                // Runs in finally so the base logic, which raises the Closing event, still runs
                // when saving fails.
                base.OnClosing(e);
            }
        }


        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }



        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                // Without a saved file the controls keep their current selections.
                if (System.IO.File.Exists("GatewayCF.xml"))
                {
                    var c = ConfigurationManager.LoadConfig<SentApi.Configuration>("GatewayCF.xml");

                    this.interfaceType_ComboBox.SelectedIndex = c.SelectedInterface;

                    // Looks for the item whose ToString equals the saved port; if none matches,
                    // the first port is selected.
                    var p = this.port_ComboBox.Items.Cast<object>().Where(item => item.ToString() == c.SelectedPort)
                        .FirstOrDefault();
                    this.port_ComboBox.SelectedIndex = p != null ? this.port_ComboBox.Items.IndexOf(p) : 0;
                    // The saved index is used only within 0 to Count - 1; for example, a saved 7
                    // with five rates selects index 0.
                    this.baudRate_ComboBox.SelectedIndex = (c.SelectedBaudRate >= 0 &&
                                                           c.SelectedBaudRate < this.baudRate_ComboBox.Items.Count)
                        ? c.SelectedBaudRate
                        : 0;
                    Enviroment.Current.Format = c.UseHex ? Format.Hex : Format.Dec;
                }
            }
            catch
            {
            }
        }

        private void ConfigurationGroup_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as MainViewModel;
            // Auto-scroll is turned on for both traces only when the click happens while
            // disconnected.
            if (!vm.Connector.IsConnected)
            {
                this.dataTrace.AutoScroll = true;
                this.slowDataTrace.AutoScroll = true;
            }
        }



        private void FlushRx_Checkbox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void FlushRx_Checkbox_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void ComboBox_DataTargetUpdated(object sender, DataTransferEventArgs e)
        {
            var cb = sender as ComboBox;
            // Reacts only to a change of the items list, not of other bound properties.
            if (e.Property.Name == ComboBox.ItemsSourceProperty.Name)
                try
                {
                    // The loop selects each pair whose BaudRate carries a DefaultValueAttribute,
                    // so the last such pair wins and none leaves the selection unchanged; items of
                    // another type make the cast throw, and the catch selects the first item.
                    foreach (KeyValuePair<string, BaudRate> i in cb.ItemsSource)
                    {
                        var attr = SentApi.Extensions.GetAttributeOfType<System.ComponentModel.DefaultValueAttribute>(i.Value);
                        if (attr != null)
                        {
                            cb.SelectedItem = i;
                        }
                    }
                }
                catch
                {
                    cb.SelectedIndex = 0;
                }
        }

        private void MinConsole_CheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {

            if (this.minConsole_CheckBox.IsChecked.Value)
            {
                // Checked shows the console row at a fixed 135 pixels; unchecked collapses it to
                // zero height.
                this.consoleRow.Height = new GridLength(135, GridUnitType.Pixel);
            }
            else
            {
                this.consoleRow.Height = new GridLength(0, GridUnitType.Pixel);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Ends the application when this window closes, even if other windows are still open.
            App.Current.Shutdown();
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var vm = this.DataContext as MainViewModel;
            // The null check skips the EEPROM write when the DataContext is not a MainViewModel.
            vm?.TryWriteConfigToEEPROM();
        }

        private void AddMessagesButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as MainViewModel;

            // Builds 100000 identical frames from three zero bytes, using channel 1's nibble-swap
            // setting, and adds them in a single AddRange call.
            int msgCount = 100000;
            var msgs = new SentApi.Message[msgCount];
            for (int i = 0; i < msgCount; i++)
            {
                msgs[i] = SentApi.Message.ParseFrame(new byte[3], Direction.Both, 1, vm.Channel1.SwapFastDataNibbles, 0L);
            }

            vm.Messages.AddRange(msgs);
        }

        private void ReceiveFrameButton_Click(object sender, RoutedEventArgs e)
        {
            Random r = new Random();
            // Values 0 to 3 map to the timeout and slow timeout reports of channel 1, then of
            // channel 2.
            var i = r.Next(0, 4);
            // For example, i = 3 takes the else branch and, being odd, picks channel 2's slow
            // timeout report.
            int id = 0;
            if (i < 2)
            {
                if (i % 2 == 0)
                    id = (int)MessageIDs.eMI_IND_TIMEOUT;
                else id = (int)MessageIDs.eMI_IND_SLOW_TIMEOUT;
            }
            else
            {
                if (i % 2 == 0)
                    id = (int)MessageIDs.eMI_IND_TIMEOUT2;
                else id = (int)MessageIDs.eMI_IND_SLOW_TIMEOUT2;
            }

            (this.DataContext as MainViewModel).DataReceived(null,
               new SentApi.DataEventArgs(id, new byte[] { }, null));
        }
    }
}
