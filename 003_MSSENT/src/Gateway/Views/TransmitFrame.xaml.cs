/*
 * Edits a grid of frame rows, each holding a status value, a reserved value and six nibble values
 * as text, and sends one row at a time as packed bytes through a bound command. Each row
 * revalidates itself on every property change. It is marked in error unless all eight values read
 * as 0..15 in the current hex or decimal format, and rows in error are not sent. The NibbleCount
 * dependency property sets how many nibbles are sent and locks the columns beyond that count. A
 * change of the shared format rewrites every row's text into the new base, and rows can be saved
 * to and loaded from XML together with that format.
 */
using DevExpress.Mvvm.Native;
using MS.SENT.Gateway.Models;
using MS.SENT.Gateway.MVVM.Converters;
using MS.SENT.Models;
using SentApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using static MS.SENT.Gateway.MVVM.Converters.HexConverter;

namespace MS.SENT.Gateway.Views
{
    /// <summary>
    /// Interaction logic for TransmitFrame.xaml
    /// </summary>
    public partial class TransmitFrame : UserControl
    {
        /// <summary>
        /// One editable row; values stay as text in the active base and are parsed only when
        /// validating or sending.
        /// </summary>
        [Serializable]
        public class FrameTemplate : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// Shared by all instances and raised by each constructor call, so each constructed row
            /// takes the next number.
            /// </summary>
            public static int s_IdCounter = 0;

            /// <summary>
            /// Targets the event's backing field so serialization skips subscribed handlers.
            /// </summary>
            [field: NonSerialized]
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            private bool _hasError;
            private string _status;
            private string _reserved;
            private string[] _nibbles;

            public int ID { get; set; }
            /// <summary>
            /// Setting HasError runs OnPropertyChanged, which overwrites the field with the result
            /// of Validate, so the stored flag reflects validation rather than the assigned value.
            /// </summary>
            public bool HasError { get => _hasError; set { _hasError = value; OnPropertyChanged(); } }
            public string Status { get => _status; set { _status = value; OnPropertyChanged(); } }
            public string Reserved { get => _reserved; set { _reserved = value; OnPropertyChanged(); } }
            public string[] Nibbles { get => _nibbles; set { _nibbles = value; OnPropertyChanged(); } }

            /// <summary>
            /// The six NibbleN properties expose each array slot as its own bindable property and
            /// are left out of XML because Nibbles is already serialized.
            /// </summary>
            [XmlIgnore]
            public string Nibble0 { get => Nibbles[0]; set { Nibbles[0] = value; OnPropertyChanged(); } }
            [XmlIgnore]
            public string Nibble1 { get => Nibbles[1]; set { Nibbles[1] = value; OnPropertyChanged(); } }
            [XmlIgnore]
            public string Nibble2 { get => Nibbles[2]; set { Nibbles[2] = value; OnPropertyChanged(); } }
            [XmlIgnore]
            public string Nibble3 { get => Nibbles[3]; set { Nibbles[3] = value; OnPropertyChanged(); } }
            [XmlIgnore]
            public string Nibble4 { get => Nibbles[4]; set { Nibbles[4] = value; OnPropertyChanged(); } }
            [XmlIgnore]
            public string Nibble5 { get => Nibbles[5]; set { Nibbles[5] = value; OnPropertyChanged(); } }

            /// <summary>
            /// Assigning Nibbles through its property runs Validate before Status and Reserved are
            /// set; Transform reads those nulls and the empty slots as 0, so this early check
            /// passes.
            /// </summary>
            public FrameTemplate()
            {
                _hasError = false;
                ID = s_IdCounter++;
                Nibbles = new string[6];
                Reserved = "0";
                Status = "0";
                for (int i = 0; i < Nibbles.Length; i++)
                {
                    Nibbles[i] = "0";
                }
            }
            /// <summary>
            /// After raising the named change and recomputing the error flag, a Status change is
            /// raised as well, so bindings on Status refresh after any edit.
            /// </summary>
            protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                _hasError = !Validate();
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Status)));
            }

            public bool Validate()
            {
                try
                {
                    // In hex "F" passes and "10" (16) fails; in decimal "15" passes and "16"
                    // fails. Text that does not parse throws, and the catch turns that into false.
                    if (!IsWithinBounds(Transform(Status))) return false;
                    if (!IsWithinBounds(Transform(Reserved))) return false;
                    foreach (string s in Nibbles) if (!IsWithinBounds(Transform(s))) return false;
                    return true;
                }

                catch { return false; }
            }
            public bool IsWithinBounds(int number)
            {
                return number >= 0 && number < 16;
            }

            /// <summary>
            /// Null reads as 0; other text is parsed in the shared environment's base, so "A" is
            /// valid only in hex.
            /// </summary>
            public int Transform(string input)
            {
                if (input == null) return 0;
                else if (Models.Enviroment.Current.Format == Format.Hex) return Int32.Parse(input, System.Globalization.NumberStyles.HexNumber);
                else return Int32.Parse(input);
            }

            /// <summary>
            /// Array slots are assigned directly, which raises nothing, so the matching NibbleN
            /// change is raised by hand for each index.
            /// </summary>
            public void TransformValues(Func<string, string> transform)
            {
                Status = transform(Status);
                Reserved = transform(Reserved);
                for (int i = 0; i < Nibbles.Length; i++)
                {
                    Nibbles[i] = transform(Nibbles[i]);
                    OnPropertyChanged("Nibble" + i);
                }
            }
        }
        /// <summary>
        /// Null leaves every column editable and makes GetNibbleBytes return null.
        /// </summary>
        public static readonly DependencyProperty NibbleCountProperty =
        DependencyProperty.Register("NibbleCount", typeof(byte?), typeof(TransmitFrame), new PropertyMetadata(null, OnCountProperty));

        public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register("Command", typeof(ICommand), typeof(TransmitFrame));

        public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register("Header", typeof(string), typeof(TransmitFrame), new PropertyMetadata(string.Empty, OnHeaderProperty));

        private HexConverter HexConverter;
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        public byte? NibbleCount
        {
            get { return (byte?)GetValue(NibbleCountProperty); }
            set { SetValue(NibbleCountProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public byte[] Nibbles { get; set; }
        public ObservableCollection<FrameTemplate> Frames { get; set; }

        public TransmitFrame()
        {
            Nibbles = new byte[8];
            Nibbles[1] = 0;
            InitializeComponent();
            HexConverter = new HexConverter();
            
            Frames = new ObservableCollection<FrameTemplate>();

            Enviroment.Current.FormatChanged += HandleFormatChanged;

            Frames.Add(new FrameTemplate());
            FrameGrid.ItemsSource = Frames;

        }

        private void HandleFormatChanged(object sender, Format e)
        {
            SetFormat(e);
        }
        private void SetFormat(Format format)
        {
            switch (format)
            {
                case Format.Hex:
                    // The values are converted from decimal text to hex text, for example "12"
                    // becomes "C". This assumes the values were decimal before the switch; text
                    // that does not parse, such as an empty cell, is left as it is.
                    Frames.ForEach(x => x.TransformValues((input) => Int32.TryParse(input, out int value) ? value.ToString("X") : input));
                    break;
                case Format.Dec:
                    // Reverse of the hex case: "C" becomes "12", and text that does not parse as
                    // hex stays as it is.
                    Frames.ForEach(x => x.TransformValues((input) => Int32.TryParse(input, System.Globalization.NumberStyles.HexNumber, null, out int value) ? value.ToString() : input));
                    break;
            }
        }

        private static void OnCountProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frame = d as TransmitFrame;
            frame.SetFrameLength(e.NewValue as byte?);
        }

        private static void OnHeaderProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frame = d as TransmitFrame;
            frame.groupBox.Header = e.NewValue;
        }

        /// <summary>
        /// Unlocks every column first so a larger count frees columns again. With a count of 4,
        /// indexes 4 and 5 lock display columns 6 and 7; the offset of 2 skips the two display
        /// columns ahead of the first nibble column.
        /// </summary>
        private void SetFrameLength(byte? value)
        {
            FrameGrid.Columns.ForEach(x => x.IsReadOnly = false);
            if (!value.HasValue) return;

            for (int i = value.Value; i < 6; i++)
            {
                FrameGrid.ColumnFromDisplayIndex(i + 2).IsReadOnly = true;
            }
        }

        /// <summary>
        /// Lays out status, reserved and the first NibbleCount nibbles in order, then packs them
        /// two per byte, the earlier value in the low four bits.
        /// </summary>
        private byte[] GetNibbleBytes(string status, string reserved, string[] nibbles)
        {
            if (!NibbleCount.HasValue) return null;

            byte[] nibbleValues = new byte[NibbleCount.Value + 2];

            nibbleValues[0] = ParseInputString(status);
            nibbleValues[1] = ParseInputString(reserved);


            for (int i = 0; i < NibbleCount; i++)
            {
                string item = nibbles[i];

                nibbleValues[i + 2] = ParseInputString(item);
            }

            // With a count of 3 the five values need 3 bytes: status|reserved<<4, n0|n1<<4, and n2
            // alone, because its partner index 5 is past the end, which the check below catches.
            byte[] nibbleBytes = new byte[(NibbleCount.Value + 1) / 2 + 1];

            for (int i = 0; i < (NibbleCount.Value + 1) / 2 + 1; i++)
            {
                nibbleBytes[i] = nibbleValues[i * 2];

                if (i * 2 + 1 < nibbleValues.Length)
                    nibbleBytes[i] += (byte)(nibbleValues[i * 2 + 1] << 4);

            }

            return nibbleBytes;
        }

        /// <summary>
        /// Byte parsing throws on text that is not a number or exceeds 255; a format other than hex
        /// or decimal yields 0.
        /// </summary>
        public byte ParseInputString(string input)
        {
            if (Enviroment.Current.Format == Format.Hex) 
                return Byte.Parse(input, System.Globalization.NumberStyles.HexNumber);
            else if (Enviroment.Current.Format == Format.Dec) 
                return Byte.Parse(input);

            else return 0;
        }

        private void CmdSend_Click(object sender, RoutedEventArgs e)
        {
            var parentButton = sender as Button;
            // The button's Tag must hold the row's ID as an int; the first row with that ID wins.
            FrameTemplate parentFrame = Frames.FirstOrDefault(x => x.ID == (int)parentButton.Tag);
            if (parentFrame == null)
                return;
            // Rows in error are skipped without notice; the flag comes from the last validation,
            // done in the format current at that time.
            if (!parentFrame.HasError)
            {

                var byteArray = GetNibbleBytes(parentFrame.Status, parentFrame.Reserved, parentFrame.Nibbles);

                this.Command.Execute(byteArray);
            }

        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // "9" reads the same in hex and decimal, so the new row is valid in either format.
            Frames.Add(new FrameTemplate { Status = "9" });
        }

        private void FrameGrid_CurrentCellChanged(object sender, EventArgs e)
        {

        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected the cast yields null and Remove leaves the collection
            // unchanged.
            var item = FrameGrid.SelectedItem as FrameTemplate;
            Frames.Remove(item);
        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog { Filter = "TransmitFrames|*.xml", CheckPathExists = true };
            if (openFileDialog.ShowDialog() == false) return;

            var config = ConfigurationManager.LoadConfig<TransmitterConfig>(openFileDialog.FileName);
            // The collection is replaced, not refilled, so the grid must be pointed at the new
            // instance; later format changes act on it because SetFormat reads Frames.
            Frames = new ObservableCollection<FrameTemplate>(config.GetTransformedFrameList());
            FrameGrid.ItemsSource = null;
            FrameGrid.ItemsSource = Frames;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog { Filter = "TransmitFrames|*.xml", CheckPathExists = true };
            if (saveFileDialog.ShowDialog() == false) return;

            var config = new TransmitterConfig();
            config.Frames = Frames.ToList();
            // The format is stored because the frame values are saved as text in that base.
            config.DataFormat = Enviroment.Current.Format;

            ConfigurationManager.SaveConfig(config, saveFileDialog.FileName);
        }
    }
}
