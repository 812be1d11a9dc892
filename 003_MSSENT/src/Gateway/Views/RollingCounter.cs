/*
 * Sends a rolling-counter setup to the Channel bound as DataContext: on write it packs start bit,
 * nibble order and the enable flag into one byte and sends it with the length through the main
 * view model's port. It follows the bound channel's property changes and clears Enabled when that
 * channel stops.
 */
using MS.SENT.Gateway.Models;
using SentApi;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MS.SENT.Gateway.Views
{
    public partial class RollingCounter : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public bool Enabled { get => enabled; set { enabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Enabled))); } }

        bool enabled;
        public int Length { get; set; }
        public int StartBit { get; set; }
        public NibbleOrder NibbleOrder { get; set; }

        Channel Channel => DataContext as Channel;

        public RollingCounter()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void WriteClick(object sender, RoutedEventArgs e)
        {
            // Example: StartBit 3, NibbleOrder 1, Enabled gives 3 | 32 | 64 = 99; StartBit must
            // stay below 32 and NibbleOrder 0 or 1 to keep fields apart.
            byte flags = (byte)(StartBit | ((int)NibbleOrder) << 5 | (Enabled ? (0x1 << 6) : 0));
            byte length = (byte)Length;
            // When Port is null nothing is sent.
            MainViewModel.Instance.Port?.Send(Channel.writeCounterID, new byte[] { flags, length });
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the previous channel keeps its stop from clearing this control's
            // Enabled.
            if (e.OldValue is Channel model)
            model.PropertyChanged -= OnModelPropertyChanged;
            if (e.NewValue is Channel newmodel)
            newmodel.PropertyChanged += OnModelPropertyChanged;
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Started change to false clears Enabled; the Enabled setter raises
            // PropertyChanged so bindings refresh.
            if (sender is Channel ch && e.PropertyName == nameof(Channel.Started) && !ch.Started)
            {
                Enabled = false;
            }
        }
    }
}
