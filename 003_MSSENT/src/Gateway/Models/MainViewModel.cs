using Microsoft.Win32;
using MS.SENT.Gateway.MVVM;
using MS.SENT.Models;
using NLog;
using SentApi;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Threading;
using Channel = SentApi.Channel;
using Timer = System.Timers.Timer;

namespace MS.SENT.Gateway.Models
{
    public class MainViewModel : CommandModelBase
    {
        private uint extendedIdFlag = 0x80000000;

        private Dictionary<string, Timer> tmrCollection = new Dictionary<string, Timer>();

        private static readonly int NEW_API_VERSION_SHIFT = 1000;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static MainViewModel instance;
        private ObservableCollection<string> consoleData = new ObservableCollection<string>();
        private IPort port;
        private Stopwatch stopWatch;
        private string serialNumber;
        private uint intSerialNumber;
        private string fwVersion;
        private bool scrollToEnd;
        private uint rxId = 0x0321;
        private uint txId = 0x0123;
        private bool extId = false;
        private bool configExtId = false;
        private uint configRxId = 0x0321;
        private uint configTxId = 0x0123;
        private bool configSent1ExtId = false;
        private bool configSent2ExtId = false;
        private uint configSent1TxId = 0x000;
        private uint configSent2TxId = 0x000;

        private BaudRate configBr;

        private bool showChannel1Messages = true;

        private bool showChannel2Messages = true;

        private bool showChannel1MessagesSlow = true;
        private bool showChannel2MessagesSlow = true;

        private bool eepromDirty;
        private Channel channel1;
        private Channel channel2;

        private AnalogueChannel ach1;
        private AnalogueChannel ach2;

        private ObservableCollection<BoundChannel> rxSentChannels;

        private Connector connector;
        private Timer connectionTimer;
        private DispatcherTimer messageTimeouts;

        private const int CONNECTION_TIMEOUT = 1000;

        private OptionallyObservableCollection<Message> messages = new OptionallyObservableCollection<Message>();
        private OptionallyObservableCollection<Message> slowMessages = new OptionallyObservableCollection<Message>();

        /// <summary>
        /// The instance to the Main viewmodel
        /// </summary>
        public static MainViewModel Instance
        {
            get { return instance; }
        }


        /// <summary>
        /// Available channels on Rx that can be assigned to ACH to use as SENT data.
        /// </summary>
        public ObservableCollection<BoundChannel> RxSentChannels
        {
            get => rxSentChannels;

            set => rxSentChannels = value;
        }

        /// <summary>
        /// Collection of message field
        /// </summary>
        public OptionallyObservableCollection<Message> Messages
        {
            get
            {
                return messages;
            }
        }

        /// <summary>
        /// True when channel 1 SENT messages are displayed on UI.
        /// </summary>
        public bool ShowChannel1Messages
        {
            get => showChannel1Messages;
            set => OnPropertyChanged(ref showChannel1Messages, value);
        }

        /// <summary>
        /// True when channel 2 SENT messages are displayed on UI.
        /// </summary>
        public bool ShowChannel2Messages
        {
            get => showChannel2Messages;
            set => OnPropertyChanged(ref showChannel2Messages, value);
        }

        /// <summary>
        /// Slow message field
        /// </summary>
        public OptionallyObservableCollection<Message> SlowMessages
        {
            get
            {
                return slowMessages;
            }
        }

        /// <summary>
        /// True when channel 1 SENT slow messages are displayed on UI.
        /// </summary>
        public bool ShowChannel1MessagesSlow
        {
            get => showChannel1MessagesSlow;
            set => OnPropertyChanged(ref showChannel1MessagesSlow, value);
        }

        /// <summary>
        /// True when channel 2 SENT slow messages are displayed on UI.
        /// </summary>
        public bool ShowChannel2MessagesSlow
        {
            get => showChannel2MessagesSlow;
            set => OnPropertyChanged(ref showChannel2MessagesSlow, value);
        }

        /// <summary>
        /// True if any channel config settings have been changed and needs to be persisted to Receiver, false otherwise.
        /// </summary>
        public bool ChannelConfigDirty
        {
            get => (Channel1.IsChanged || Channel2.IsChanged);
        }

        /// <summary>
        /// Console data display list.
        /// </summary>
        public ObservableCollection<string> ConsoleData
        {
            get => consoleData;
            set => OnPropertyChanged(ref consoleData, value);
        }

        /// <summary>
        /// Reference to the connector.
        /// </summary>
        public Connector Connector
        {
            get => connector;
            set => OnPropertyChanged(ref connector, value);
        }

        /// <summary>
        /// Gets the communication port.
        /// </summary>
        public IPort Port
        {
            get => port;
            set => OnPropertyChanged(ref port, value);
        }

        /// <summary>
        /// Gets the Channel 1.
        /// </summary>
        public Channel Channel1
        {
            get => channel1;
            set => OnPropertyChanged(ref channel1, value);
        }

        /// <summary>
        /// Gets the Channel 2.
        /// </summary>
        public Channel Channel2
        {
            get => channel2;
            set => OnPropertyChanged(ref channel2, value);
        }

        /// <summary>
        /// Gets the Analogue channel 1.
        /// </summary>
        public AnalogueChannel AnalogueChannel1
        {
            get => ach1;
            set => OnPropertyChanged(ref ach1, value);
        }

        /// <summary>
        /// Gets the Analogue channel 2.
        /// </summary>
        public AnalogueChannel AnalogueChannel2
        {
            get => ach2;
            set => OnPropertyChanged(ref ach2, value);
        }

        /// <summary>
        /// Gets the serial number of the Device.
        /// </summary>
        public string SerialNumber
        {
            get => serialNumber;
            set => OnPropertyChanged(ref serialNumber, value);
        }

        /// <summary>
        /// Integer serial number
        /// </summary>
        public uint IntSerialNumber
        {
            get => intSerialNumber;
            set
            {
                OnPropertyChanged(ref intSerialNumber, value);
                InvokePropertyChanged(nameof(ProductVariant));
            }
        }

        /// <summary>
        /// Product variant
        /// </summary>
        public byte ProductVariant
        {
            get => (byte)((intSerialNumber >> 16) & 0xFF);
        }

        /// <summary>
        /// True if product variant allows Analogue configs
        /// </summary>
        public bool EnableAnalogueConfiguration
        {
            get => ProductVariant != 8;
        }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public string FwVersion
        {
            get => fwVersion;
            set => OnPropertyChanged(ref fwVersion, value);
        }

        /// <summary>
        /// If true the views scroll to the last entry.
        /// </summary>
        public bool ScrollToEnd
        {
            get => scrollToEnd;
            set => OnPropertyChanged(ref scrollToEnd, value);
        }

        /// <summary>
        /// Get total messages
        /// </summary>
        public int Count
        {
            get { return messages.Count; }
        }

        /// <summary>
        /// Get total messages
        /// </summary>
        public int CountSlow
        {
            get { return slowMessages.Count; }
        }

        /// <summary>
        /// Gets the PC Time visibility. Collapsed if not in debug mode.
        /// </summary>
        public static Visibility IsDebug
        {
            get
            {
#if DEBUG
                return Visibility.Visible;
#else
                return Visibility.Collapsed;
#endif
            }
        }

        /// <summary>
        /// Gets the RX ID setting. 0 if RS232 otherwise valid CAN RX ID.
        /// </summary>
        public uint RxID
        {
            get { return rxId; }
            set => OnPropertyChanged(ref rxId, value);
        }

        /// <summary>
        /// Gets the TX ID setting. 0 if RS232 otherwise valid CAN TX ID.
        /// </summary>
        public uint TxID
        {
            get { return txId; }
            set => OnPropertyChanged(ref txId, value);
        }

        /// <summary>
        /// if TRUE then TX/RX ID values are extended (29-bit). This
        /// property is only valid if IsCan is true.
        /// </summary>
        public bool ExtID
        {
            get { return extId; }
            set => OnPropertyChanged(ref extId, value);
        }

        /// <summary>
        /// if TRUE then TX/RX ID values are extended (29-bit). This
        /// property is only valid if IsCan is true.
        /// </summary>
        public bool ConfigExtID
        {
            get { return configExtId; }
            set => OnPropertyChanged(ref configExtId, value);
        }

        /// <summary>
        /// Gets the TX ID setting. 0 if RS232 otherwise valid CAN TX ID.
        /// </summary>
        public uint ConfigTxID
        {
            get { return configTxId; }
            set => OnPropertyChanged(ref configTxId, value);
        }

        /// <summary>
        /// Gets the RX ID setting. 0 if RS232 otherwise valid CAN RX ID.
        /// </summary>
        public uint ConfigRxID
        {
            get { return configRxId; }
            set => OnPropertyChanged(ref configRxId, value);
        }

        /// <summary>
        /// if TRUE then TX/RX ID values are extended (29-bit). This
        /// property is only valid if IsCan is true.
        /// </summary>
        public bool ConfigSent1TxExtendedId
        {
            get { return configSent1ExtId; }
            set => OnPropertyChanged(ref configSent1ExtId, value);
        }

        /// <summary>
        /// if TRUE then TX/RX ID values are extended (29-bit). This
        /// property is only valid if IsCan is true.
        /// </summary>
        public bool ConfigSent2TxExtendedId
        {
            get { return configSent2ExtId; }
            set => OnPropertyChanged(ref configSent2ExtId, value);
        }

        /// <summary>
        /// Gets the TX ID setting. 0 if RS232 otherwise valid CAN TX ID.
        /// </summary>
        public uint ConfigSent1TxId
        {
            get { return configSent1TxId; }
            set => OnPropertyChanged(ref configSent1TxId, value);
        }

        /// <summary>
        /// Gets the TX ID setting. 0 if RS232 otherwise valid CAN TX ID.
        /// </summary>
        public uint ConfigSent2TxId
        {
            get { return configSent2TxId; }
            set => OnPropertyChanged(ref configSent2TxId, value);
        }

        /// <summary>
        /// Gets or sets the CAN/RS232 baud rate.
        /// </summary>
        public BaudRate ConfigBR
        {
            get { return configBr; }
            set => OnPropertyChanged(ref configBr, value);
        }

        /// <summary>
        /// True when changes to the channels needs to be written to EEPROM so that it stays on
        /// next power cycle.
        /// </summary>
        public bool EepromDirty
        {
            get => eepromDirty;
            set => eepromDirty = value;
        }

        /// <summary>
        /// Sensor definitions
        /// </summary>
        public ObservableCollection<SensorDefinition> SensorDefinitions { get; set; } = new ObservableCollection<SensorDefinition>();

        /// <summary>
        /// Sensor messages
        /// </summary>
        public OptionallyObservableCollection<SensorMessage> SensorMessages { get; set; } = new OptionallyObservableCollection<SensorMessage>();

        /// <summary>
        /// Gets the UI's SynchronizationContext.
        /// </summary>
        public SynchronizationContext UiContext { get; } = SynchronizationContext.Current;

        /// <summary>
        /// Constructs the main view model.
        /// </summary>
        public MainViewModel() : base()
        {
            connector = new Connector();
            connector.Connected += Connector_Connected;
            connector.Disconnected = new EventHandler(Connector_Disconnected);

            channel1 = new Channel(1);
            channel2 = new Channel(2);

            ach1 = new AnalogueChannel(1);
            ach2 = new AnalogueChannel(2);

            connectionTimer = new Timer(CONNECTION_TIMEOUT);
            connectionTimer.Elapsed += ConnectionTimer_Elapsed;

            stopWatch = new Stopwatch();

            LinkCommands();

            ach1.PropertyChanged += LinkAnalogueChannels;
            ach2.PropertyChanged += LinkAnalogueChannels;

            channel1.PropertyChanged += Channel_PropertyChanged;
            channel2.PropertyChanged += Channel_PropertyChanged;

            // The lists report their Count as frames come in; the window reads it as Count and CountSlow.
            messages.PropertyChanged += (s, e) => InvokePropertyChanged(nameof(Count));
            slowMessages.PropertyChanged += (s, e) => InvokePropertyChanged(nameof(CountSlow));

            rxSentChannels = new ObservableCollection<BoundChannel>();
            RebuildRxSentChannelCollection();

            instance = this;
        }

        private void LinkCommands()
        {
            Commands.Add("Connect", new DelegateCommand(ToggleConnection));
            Commands.Add("ToggleChannel1", new DelegateCommand(ToggleChannel1));
            Commands.Add("ToggleChannel2", new DelegateCommand(ToggleChannel2));
            Commands.Add("ToggleChannels", new DelegateCommand(ToggleChannels));
            Commands.Add("WriteChannel1", new DelegateCommand(WriteChannel1Configuration));
            Commands.Add("WriteChannel2", new DelegateCommand(WriteChannel2Configuration));
            Commands.Add("WriteChannels", new DelegateCommand(WriteChannelsConfiguration));
            Commands.Add("EnableConfigChangeNotification", new DelegateCommand(EnableConfigChangeNotification));
            Commands.Add("WriteEeprom", new DelegateCommand(WriteEeprom));
            Commands.Add("EnableMessageLossNotification", new DelegateCommand(EnableMessageLossNotification));
            Commands.Add("WriteCanIds", new DelegateCommand(WriteCanIdsCommand));
            Commands.Add("WriteSentTxCanIds", new DelegateCommand(WriteSentTxCanIdsCommand));
            Commands.Add("SetBaudRate", new DelegateCommand(SetBaudRateCommand));
            Commands.Add("SendChannel1Frame", new DelegateCommand(SendChannel1Frame));
            Commands.Add("SendChannel2Frame", new DelegateCommand(SendChannel2Frame));
            Commands.Add("SendChannel1Next", new DelegateCommand(SendChannel1Next));
            Commands.Add("SendChannel2Next", new DelegateCommand(SendChannel2Next));
            Commands.Add("SendChannel1SlowNext", new DelegateCommand(SendChannel1SlowNext));
            Commands.Add("SendChannel2SlowNext", new DelegateCommand(SendChannel2SlowNext));
            Commands.Add("ClearMessages", new DelegateCommand(ClearMessages));
            Commands.Add("ClearSlowMessages", new DelegateCommand(ClearSlowMessages));
            Commands.Add("SaveMessages", new DelegateCommand(SaveMessages));
            Commands.Add("SaveSlowMessages", new DelegateCommand(SaveSlowMessages));
            Commands.Add("SaveSensorMessages", new DelegateCommand(SaveSensorMessages));
            Commands.Add("SaveSensorDefinitions", new DelegateCommand(SaveSensorDefinitions));
            Commands.Add("LoadSensorDefinitions", new DelegateCommand(LoadSensorDefinitionsCommand));
            Commands.Add("SaveConfiguration", new DelegateCommand(SaveConfigurationCommand));
            Commands.Add("LoadConfiguration", new DelegateCommand(LoadConfigurationCommand));
            Commands.Add("ClearConsole", new DelegateCommand(ClearConsole));
            Commands.Add("ReadChannels", new DelegateCommand(ReadChannelsConfiguration));
            Commands.Add("WriteAnalogueChannel1", new DelegateCommand(WriteAnalogueChannel1Configuration));
            Commands.Add("WriteAnalogueChannel2", new DelegateCommand(WriteAnalogueChannel2Configuration));
            Commands.Add("WriteAnalogueChannels", new DelegateCommand(WriteAnalogueChannelsConfiguration));
            Commands.Add("ReadAnalogueChannels", new DelegateCommand(ReadAnalogueChannelsConfiguration));
        }

        private void WriteCanIds()
        {
            if (port is CAN can)
            {
                uint extended = ConfigExtID ? extendedIdFlag : 0;
                can.SetRxID(ConfigRxID | extended);
                can.SetTxID(ConfigTxID | extended);
            }
        }

        private void WriteSentTxCanIds()
        {
            if (port is CAN can)
            {
                can.SetSentTxCanId(false, ConfigSent1TxId | (ConfigSent1TxExtendedId ? extendedIdFlag : 0));
                can.SetSentTxCanId(true, ConfigSent2TxId | (ConfigSent2TxExtendedId ? extendedIdFlag : 0));
            }
        }

        private void SetBaudRate(BaudRate baudRate)
        {
            channel1.StopChannel(port);
            channel2.StopChannel(port);

            if (port is CAN can)
            {
                can.SetBaudRate(baudRate);
            }
            else if (port is RS232 rs232)
            {
                rs232.SetBaudRate(baudRate);
            }

            connector.Disconnect();
        }

        private void Channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Channel.IsTX))
            {
                var channel = sender as Channel;

                bool configChanged = false;

                RebuildRxSentChannelCollection();

                if (channel.IsTX && (int)ach2.ChannelID == channel.ChannelID)
                {
                    ach2.ChannelID = BoundChannel.Disabled;
                    ach2.WriteConfiguration(Port);
                    configChanged = true;
                }

                if (channel.IsTX && (int)ach1.ChannelID == channel.ChannelID)
                {
                    ach1.ChannelID = BoundChannel.Disabled;
                    ach1.WriteConfiguration(Port);
                    configChanged = true;
                }

                if (configChanged)
                    MessageBox.Show("ACH has been disconnected to prevent Rx feedback loop.", "Binding Changed");

                // for UI state
                RebuildRxSentChannelCollection();
                ach1.InvokePropertyChanged(nameof(AnalogueChannel.ChannelID));
                ach2.InvokePropertyChanged(nameof(AnalogueChannel.ChannelID));
            }
        }

        private void LinkAnalogueChannels(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AnalogueChannel.ChannelID))
            {
                var ach = sender as AnalogueChannel;

                if (ach.ChannelID == BoundChannel.Disabled)
                {
                    // None - No Warning
                    ach.ShowBindingWarning = false;
                }
                else
                {
                    // Channel 1 or 2
                    ach.ShowBindingWarning = GetDataChannel((int)ach.ChannelID).IsTX;
                }

                ach.InvokePropertyChanged(nameof(AnalogueChannel.ShowBindingWarning));
            }
        }

        private void RebuildRxSentChannelCollection()
        {
            rxSentChannels.Clear();

            rxSentChannels.Add(BoundChannel.Disabled);

            if (!Channel1.IsTX)
                rxSentChannels.Add(BoundChannel.Channel1);

            if (!Channel2.IsTX)
                rxSentChannels.Add(BoundChannel.Channel2);
        }

        public void ConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            connectionTimer.Stop();

            if (!Channel1.IsSet
                || !Channel2.IsSet)
            {
                Connector.Disconnect();
                SystemSounds.Asterisk.Play();
                ConsoleWrite("Failed to create a valid connection!");
            }
        }

        private void LoadChannelsConfiguration()
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "SENT Gateway Configuration|*.xml|All Files|*.*",
                CheckPathExists = true,
            };

            if (dialog.ShowDialog().Value)
            {
                var config = ConfigurationManager.LoadConfig<ChannelConfiguration>(dialog.FileName);

                Channel1.SetProperties(config.Channel1);
                Channel2.SetProperties(config.Channel2);
                Channel1.WriteConfiguration(Port);
                Channel2.WriteConfiguration(Port);

                AnalogueChannel1.SetProperties(config.AnalogueChannel1);
                AnalogueChannel2.SetProperties(config.AnalogueChannel2);
                AnalogueChannel1.WriteConfiguration(Port);
                AnalogueChannel2.WriteConfiguration(Port);

                ConfigRxID = config.RxID;
                ConfigTxID = config.TxID;
                ConfigExtID = config.ExtId;
            }
        }

        public void SaveChannelsConfiguration()
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = "SENT Gateway Configuration|*.xml|All Files|*.*",
                CheckPathExists = true,
            };

            if (dialog.ShowDialog() == true)
            {
                ConfigurationManager.SaveConfig<ChannelConfiguration>(new ChannelConfiguration
                {
                    Channel1 = Channel1.GetProperties(),
                    Channel2 = Channel2.GetProperties(),
                    AnalogueChannel1 = AnalogueChannel1.GetProperties(),
                    AnalogueChannel2 = AnalogueChannel2.GetProperties(),
                    RxID = configRxId,
                    TxID = configTxId,
                    ExtId = configExtId,
                },
                    dialog.FileName);
            }
        }

        /* Start/stop acquisition */
        private void ToggleChannelStarted(int index = 0)
        {
            UiContext.Send((x) =>
            {
                switch (index)
                {
                    case 1:
                        if (Channel1.Started)
                        {
                            Channel1.StopChannel(Port);
                        }
                        else
                        {
                            Channel1.StartChannel(Port);
                        }
                        break;
                    case 2:
                        if (Channel2.Started)
                        {
                            Channel2.StopChannel(Port);
                        }
                        else
                        {
                            Channel2.StartChannel(Port);
                        }
                        break;
                    default:
                        // Toggle, start if either is not started.
                        if (Channel1.Started ||
                            Channel2.Started)
                        {
                            // if either is started
                            if (Channel1.Started) Channel1.StopChannel(Port);
                            if (Channel2.Started) Channel2.StopChannel(Port);
                        }
                        else
                        {
                            // Start channel 1 if not started.
                            if (!Channel1.Started) Channel1.StartChannel(Port);
                            // Start channel 2 if not started.
                            if (!Channel2.Started) Channel2.StartChannel(Port);
                        }
                        break;
                }
            }, null);
        }

        /* Called when device is connected */
        private void Connector_Connected(object sender, IPort e)
        {
            try
            {
                Port = e;

                if (Port is CAN canPort)
                {
                    canPort.Rx_ID = rxId;
                    canPort.Tx_ID = txId;
                }

                var port = Port as Port;
                port.ResponseTimeout += Port_ResponseTimeout;
                Port.DataReceived += DataReceived;
                Channel1.ReadConfiguration(Port);
                Channel2.ReadConfiguration(Port);
                Port.ReadSN();
                Port.ReadSW();
                Port.ReadStatus();

                // API V2
                Port.Send((byte)MessageIDs.eMI_GET_ACH1_LIMITS);
                Port.Send((byte)MessageIDs.eMI_GET_ACH1_CONFIG);
                Port.Send((byte)MessageIDs.eMI_GET_ACH2_LIMITS);
                Port.Send((byte)MessageIDs.eMI_GET_ACH2_CONFIG);

                if (Port is CAN c)
                {
                    c.Send((byte)MessageIDs.eMI_GET_BAUDRATE);
                    c.Send((byte)MessageIDs.eMI_GET_CAN_ID);
                    c.Send((byte)MessageIDs.eMI_GET_CAN_ID_ALT);
                }
                // Drops the link when the channel settings have not come back within a second.
                connectionTimer.Start();

                slowMessages.Clear();
                messages.Clear();

                ConsoleWrite(Port.PortName + ": Connected.");
            }
            catch (Exception)
            {
                // Free IPort
                Port?.Disconnect();

                ConsoleWrite("Failed to create a valid connection!: " + Port?.PortName);

                Port = null;

                SystemSounds.Asterisk.Play();
                ConsoleWrite("Connected.");

            }
        }

        private void SaveFrames<T>(IEnumerable<T> data)
        {
            /* Save Frames to CSV */
            SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = "Sent Frame Exchanges|*.csv|All Files|*.*",
                CheckPathExists = true,
            };

            if (dialog.ShowDialog().Value)
            {
                Task.Run(() => SaveData(dialog.FileName, data));
            }
        }

        private void SaveData<T>(string path, IEnumerable<T> data)
        {
            try
            {
                using (var writer = new StreamWriter(File.Open(path, FileMode.Create, System.IO.FileAccess.Write)))
                {
                    var csv = new CsvHelper.CsvWriter(writer, System.Globalization.CultureInfo.CurrentCulture, false);
                    csv.WriteRecords(data);
                }
            }
            catch (Exception ex)
            {
                ConsoleWrite($"Save exception: {ex}");
            }
        }

        private void LoadSensorDefinitions()
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "Sensor Definitions|*.csv|All Files|*.*",
                CheckPathExists = true
            };

            // Present dialog only if user makes a valid selection.
            if (dialog.ShowDialog().Value)
            {
                IEnumerable<SensorDefinition> data = Enumerable.Empty<SensorDefinition>();

                try
                {
                    using (var reader = new StreamReader(File.OpenRead(dialog.FileName)))
                    {
                        var csv = new CsvHelper.CsvReader(reader, System.Globalization.CultureInfo.CurrentCulture, false);
                        data = csv.GetRecords<SensorDefinition>().ToList();
                    }
                }
                catch
                {
                    ConsoleWrite("Invalid Sensor Definitions file!");
                    return;
                }

                foreach (var row in data)
                    SensorDefinitions.Add(row);

            }
        }

        /* Writes the given message to the Console */
        private void ConsoleWrite(string message)
        {
            UiContext.Send((x) =>
            {
                consoleData.Add(string.Format("{0:hh\\:mm\\:ss} {1}", DateTime.Now.TimeOfDay, message));
                App.AppLogger.Log(LogLevel.Info, message);
                InvokePropertyChanged(nameof(ConsoleData));
            }, null);
        }

        /* Called when device disconnected */
        private void Connector_Disconnected(object sender, EventArgs e)
        {
            if (Port != null)
            {
                ConsoleWrite(Port?.PortName + ": Disconnected.");

                var port = Port as Port;
                port.ResponseTimeout -= Port_ResponseTimeout;
                Port.DataReceived -= DataReceived;

                Channel1.Started = false;
                Channel2.Started = false;

                Port = null;
            }
        }


        /// <summary>
        /// Prompts the user (if channel cfg is dirty) and writes the EEPROM config if the user
        /// seleced Yes+
        /// </summary>
        public void TryWriteConfigToEEPROM()
        {
            if (eepromDirty == false) return;

            var result = MessageBox.Show("Do you want to save changes to Receiver EEPROM? Current settings will be used at next power cycle", "Unsaved Changes", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes) WriteConfigToEEPROM();
        }

        /// <summary>
        /// Initiates a write command to receiver EEPROM.
        /// </summary>
        public void WriteConfigToEEPROM()
        {
            Port?.Send((byte)MessageIDs.eMI_SET_SAVE_CONFIG);
            eepromDirty = false;
        }

        /* Receives all message commands and routes to the correct transmit command */
        public void DataReceived(object sender, DataEventArgs e)
        {
#region API_V2

            switch (e.ID)
            {
                case (byte)MessageIDs.eMI_ACK_GET_ACH1_CFG:
                    UiContext.Send(x =>
                    {
                        Channel1.FromBytes(e.Data);
                        Channel1.AcceptChanges();
                    }, null);
                    break;

                case (byte)MessageIDs.eMI_ACK_GET_ACH2_CFG:
                    UiContext.Send(x =>
                    {
                        Channel2.FromBytes(e.Data);
                        Channel2.AcceptChanges();
                    }, null);
                    break;

                case (byte)MessageIDs.eMI_ACK_GET_USED_API:
                    //If ACK==0 first API call after startup lead to FW reset!
                    //Use UIcontext for updating task before the Connection timer elapses after 1s.
                    if (e.Data.Length < 1 || e.Data[0] == 0)
                    {
                        Task.Run(() =>
                        {
                            UiContext.Send(x =>
                            {
                                Channel1.ReadConfiguration(Port);
                                Channel2.ReadConfiguration(Port);
                            }, null);
                        });
                        ConsoleWrite("Detected usage of outdated API Version! Please update API!");
                    }
                    else
                    { ConsoleWrite("FW API V2 detected"); }
                    break;

                case (byte)MessageIDs.eMI_ACK_GET_BUILD_INFO:
                    //If ACK==0 no FW buildinfo available, means load legacy config interface
                    if (e.Data.Length < 1 || e.Data[0] == 0)
                    {
                        Task.Run(() =>
                        {
                            UiContext.Send(x =>
                            {
                                Channel1.ReadConfiguration(Port);
                                Channel2.ReadConfiguration(Port);
                            }, null);
                        });
                        ConsoleWrite("Detected usage of outdated FW! Please update FW!");
                    }
                    else { ConsoleWrite("FW BuildInfo polling successful"); }
                    break;

                case (byte)MessageIDs.eMI_ACK_MESSAGE_LOSS: // 0x3E
                    if (e.Data.Length == 1 && e.Data[0] == 0x01)
                    {
                        Task.Run(() =>
                        {
                            UiContext.Send(x =>
                            {
                                Channel1.ReadConfiguration(Port);
                                Channel2.ReadConfiguration(Port);
                                AnalogueChannel1.ReadConfiguration(port);
                                AnalogueChannel2.ReadConfiguration(port);
                            }, null);
                        });
                    }
                    else
                    {
                        ConsoleWrite("Unknown Error: Missing method call to to enable SENT message streaming,for this I receiver HW Gen hasn't enough RAM resources! Not all methods are available! For configuring use HW Gen II or the client!");
                    }
                    break;

                case (byte)MessageIDs.eMI_ACK_SET_SAVE_CONFIG:
                    if (e.Data.Length < 1 || e.Data[0] == 0)
                    {
                        ConsoleWrite("Failed to save configuration to Receiver EEPROM.");
                    }
                    else
                    {
                        ConsoleWrite("Configuration saved to Receiver EEPROM.");
                    }
                    break;

                case (byte)MessageIDs.eMI_ACK_NOTIFY_CONFIG_CHANGE:
                    if (e.Data.Length == 1 && e.Data[0] == 0x01)
                    {
                        Task.Run(() =>
                        {
                            UiContext.Send(x =>
                            {
                                Channel1.ReadConfiguration(Port);
                                Channel2.ReadConfiguration(Port);
                                if (EnableAnalogueConfiguration)
                                {
                                    AnalogueChannel1.ReadConfiguration(port);
                                    AnalogueChannel2.ReadConfiguration(port);
                                }

                            }, null);
                        });
                    }
                    else
                    {
                        ConsoleWrite("Unknown error during external configuration change handling!");
                    }
                    break;
#endregion API_V2

                #region legacy API
                case (byte)MessageIDs.eMI_IND_NEXT_CH1_FRAME_ALT:
                    AddMessage(e, Direction.Channel1, 1);
                    break;

                case (byte)MessageIDs.eMI_IND_NEXT_CH2_FRAME_ALT:
                    AddMessage(e, Direction.Channel1, 2);
                    break;

                case (byte)MessageIDs.eMI_IND_NEXT_CH1_FRAME:
                    AddMessage(e, Direction.RS232, 1);
                    break;

                case (byte)MessageIDs.eMI_IND_NEXT_CH2_FRAME:
                    AddMessage(e, Direction.RS232, 2);
                    break;

                case ((byte)MessageIDs.eMI_ACK_START_CH1_FRAMES):
                    if (IsSuccessResponse(e.Data))
                    {
                        Channel1.Started = true;
                        ConsoleWrite("Channel 1 started.");
                    }
                    else
                    {
                        Channel1.Started = false;
                        ConsoleWrite("Channel 1 not started.");
                    }
                    break;

                case ((byte)MessageIDs.eMI_ACK_STOP_CH1_FRAMES):
                    if (IsSuccessResponse(e.Data))
                    {
                        Port.ReadStatus(); // Hax to get around broken RS232 ACK in MCU.
                    }
                    break;

                case ((byte)MessageIDs.eMI_ACK_START_CH2_FRAMES):
                    if (IsSuccessResponse(e.Data))
                    {
                        Channel2.Started = true;
                        ConsoleWrite("Channel 2 started.");
                    }
                    else
                    {
                        Channel2.Started = false;
                        ConsoleWrite("Channel 2 not started.");
                    }
                    break;

                case ((byte)MessageIDs.eMI_ACK_STOP_CH2_FRAMES):
                    if (IsSuccessResponse(e.Data))
                    {
                        Channel2.Started = false;
                        ConsoleWrite("Channel 2 stopped.");
                    }
                    else
                    {
                        Channel2.Started = true;
                        ConsoleWrite("Channel 2 not stopped.");
                    }
                    break;

                case ((byte)MessageIDs.eMI_ACK_START_NEXT_CH1_FRAME):
                    if (!IsSuccessResponse(e.Data))
                    {
                        ConsoleWrite("Failed to start message streaming for Channel 1.");
                    }
                    break;

                case ((byte)MessageIDs.eMI_ACK_START_NEXT_CH2_FRAME):
                    if (!IsSuccessResponse(e.Data))
                    {
                        ConsoleWrite("Failed to start message streaming for Channel 2.");
                    }
                    break;

                case ((byte)MessageIDs.eMI_ACK_GET_SERNUM):
                    IntSerialNumber = BitConverter.ToUInt32(e.Data, 0);
                    SerialNumber = intSerialNumber.ToString("X6");
                    break;

                case ((byte)MessageIDs.eMI_ACK_GET_SW_VER):
                    FwVersion = string.Format("{0:D}.{1:D}", e.Data[1], e.Data[0]);
                    break;
                case ((byte)MessageIDs.eMI_ACK_GET_VERSION):
                    // Ignored.
                    break;

                case ((byte)MessageIDs.eMI_ACK_GET_STATUS):
                    UpdateChannelStatus(e.Data);
                    break;

                case ((byte)MessageIDs.eMI_ACK_SLOW_CH_VALUE):
                    AddMessageNext(e, 1);
                    break;

                case ((byte)MessageIDs.eMI_IND_TIMEOUT):
                    AddTimeoutMessage(e, 1);
                    break;

                case ((byte)MessageIDs.eMI_IND_SLOW_TIMEOUT):
                    AddSlowTimeoutMessage(e, 1);
                    break;

                case ((byte)MessageIDs.eMI_ACK_SLOW_CH_VALUE_ALT):
                    AddMessageNext(e, 2);
                    break;

                case ((byte)MessageIDs.eMI_IND_TIMEOUT2):
                    AddTimeoutMessage(e, 2);
                    break;

                case ((byte)MessageIDs.eMI_IND_SLOW_TIMEOUT2):
                    AddSlowTimeoutMessage(e, 2);
                    break;

                #region legacy API config

                case (byte)MessageIDs.eMI_ACK_GET_CAN_ID:
                    if (e.Data.Length >= 4)
                    {
                        uint id = BitConverter.ToUInt32(e.Data, 0);
                        ConfigExtID = (id & extendedIdFlag) != 0;
                        ConfigTxID = id & ~(extendedIdFlag);
                    }
                    break;

                case (byte)MessageIDs.eMI_ACK_SET_CAN_ID:
                    if (IsSuccessResponse(e.Data))
                    {
                        (Port as CAN).Tx_ID = ConfigTxID;
                        TxID = ConfigTxID;
                        ExtID = ConfigExtID;
                        ConsoleWrite("Set CAN TX to " + TxID.ToString("X") + ".");
                    }
                    else
                    {
                        ConsoleWrite("Failed to set CAN TX ID.");
                    }
                    break;

                case (byte)MessageIDs.eMI_ACK_GET_CAN_ID_ALT:
                    if (e.Data.Length >= 4)
                    {
                        uint id = BitConverter.ToUInt32(e.Data, 0);
                        ConfigExtID = (id & extendedIdFlag) != 0;
                        ConfigRxID = id & ~(extendedIdFlag);
                    }
                    break;

                case (byte)MessageIDs.eMI_ACK_SET_CAN_ID_ALT:
                    if (IsSuccessResponse(e.Data))
                    {
                        (Port as CAN).Rx_ID = ConfigRxID;
                        RxID = ConfigRxID;
                        ExtID = ConfigExtID;
                        ConsoleWrite("Set CAN RX to " + RxID.ToString("X") + ".");
                    }
                    else
                    {
                        ConsoleWrite("Failed to set CAN RX ID.");
                    }
                    break;

                case (byte)MessageIDs.eMI_ACK_GET_CAN_SENT1_ALT:
                    if (IsSuccessResponse(e.Data))
                    {
                        ConsoleWrite("CAN SENT1 Tx set");
                    }
                    else
                    {
                        ConsoleWrite("Failed to CAN SENT1 Tx ID.");
                    }
                    break;

                case (byte)MessageIDs.eMI_ACK_GET_CAN_SENT2_ALT:
                    if (IsSuccessResponse(e.Data))
                    {
                        ConsoleWrite("CAN SENT2 Tx set");
                    }
                    else
                    {
                        ConsoleWrite("Failed to CAN SENT2 Tx ID.");
                    }
                    break;

                case (byte)MessageIDs.eMI_ACK_GET_BAUDRATE:
                    if (e.Data.Length >= 4)
                    {
                        ConfigBR = (BaudRate)BitConverter.ToUInt32(e.Data, 0);
                    }
                    break;

                case (byte)MessageIDs.eMI_ACK_SET_BAUDRATE:
                    if (IsSuccessResponse(e.Data))
                        ConsoleWrite("CAN/RS232 baud rate set.");
                    break;

                #endregion legacy API config
                #endregion legacy API

#region AnalogCH
                case (byte)MessageIDs.eMI_ACK_GET_ACH1_CONFIG:
                    try
                    {
                        AnalogueChannel1.UpdateConfigFromBytes(e.Data);
                    }
                    catch
                    {
                        ConsoleWrite("[Warning] ACH1 Config received cannot be interpreted!");
                    }
                    break;
                case (byte)MessageIDs.eMI_ACK_GET_ACH1_LIMITS:
                    try
                    {
                        AnalogueChannel1.UpdateLimitsFromBytes(e.Data);
                    }
                    catch
                    {
                        ConsoleWrite("[Warning] ACH1 Config received cannot be interpreted!");
                    }
                    break;

                case (byte)MessageIDs.eMI_ACK_GET_ACH2_CONFIG:
                    try
                    {
                        AnalogueChannel2.UpdateConfigFromBytes(e.Data);
                    }
                    catch
                    {
                        ConsoleWrite("[Warning] ACH2 Config received cannot be interpreted!");
                    }
                    break;
                case (byte)MessageIDs.eMI_ACK_GET_ACH2_LIMITS:
                    try
                    {
                        AnalogueChannel2.UpdateLimitsFromBytes(e.Data);
                    }
                    catch
                    {
                        ConsoleWrite("[Warning] ACH2 Config received cannot be interpreted!");
                    }
                    break;
#endregion AnalogCH

#region AnalogCHwrite
                case (byte)MessageIDs.eMI_ACK_SET_ACH1_CONFIG:
                    if (IsSuccessResponse(e.Data))
                        ConsoleWrite("Analog channel1 config set.");
                    else
                        ConsoleWrite("Failed to set Analog channel1 config.");
                    break;
                case (byte)MessageIDs.eMI_ACK_SET_ACH1_OTP_LIMITS:
                    if (IsSuccessResponse(e.Data))
                        ConsoleWrite("Analog1 limits set.");
                    else
                        ConsoleWrite("Failed to set Analog1 config.");
                    break;

                case (byte)MessageIDs.eMI_ACK_SET_ACH2_CONFIG:
                    if (IsSuccessResponse(e.Data))
                        ConsoleWrite("Analog channel2 config set.");
                    else
                        ConsoleWrite("Failed to set Analog channel2 config.");
                    break;
                case (byte)MessageIDs.eMI_ACK_SET_ACH2_OTP_LIMITS:
                    if (IsSuccessResponse(e.Data))
                        ConsoleWrite("Analog2 limits set.");
                    else
                        ConsoleWrite("Failed to set Analog2 config.");
                    break;
#endregion AnalogCHwrite
            }
        }

        /// <summary>
        /// Adds a timeout entry to the gateway message collection.
        /// </summary>
        private void AddTimeoutMessage(DataEventArgs e, int channel)
        {
            Messages.Add(new Message() { Channel = channel, Status = -1, Direction = Direction.RS232 });
        }

        /// <summary>
        /// Adds a timeout entry to the slow message collection.
        /// </summary>
        private void AddSlowTimeoutMessage(DataEventArgs e, int channel)
        {
            SlowMessages.Add(new Message() { Channel = channel, Status = -1, Direction = Direction.RS232 });
        }

        /// <summary>
        /// Parses and adds the message to gateway message collection, using next data format.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="channel"></param>
        private void AddMessageNext(DataEventArgs e, int channel)
        {
            if (!stopWatch.IsRunning)
                stopWatch.Start();

            var time = e.TimeSpan ?? stopWatch.ElapsedMilliseconds;

            var msg = Message.ParseSlowFrame(e.Data, Direction.RS232, channel, time);
            foreach (var sensor in SensorDefinitions
                .Select(x => x.ConvertToSensorMessage(msg))
                .Where(x => x != null))
            {
                SensorMessages.Add(sensor);
            }

            slowMessages.Add(msg);
        }

        /// <summary>
        /// Parses and adds the message to gateway message collection.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="direction"></param>
        /// <param name="channel"></param>
        private void AddMessage(DataEventArgs e, Direction direction, int channel)
        {
            if (!stopWatch.IsRunning)
                stopWatch.Start();

            var time = e.TimeSpan ?? stopWatch.ElapsedMilliseconds;

            var msg = Message.ParseFrame(e.Data, direction, channel, GetDataChannel(channel)?.SwapFastDataNibbles ?? false, time);

            foreach (var sensor in SensorDefinitions
                .Select(x => x.ConvertToSensorMessage(msg))
                .Where(x => x != null))
            {
                SensorMessages.Add(sensor);
            }

            messages.Add(msg);
        }

        /// <summary>
        /// Updates Gateway channel acquisition status.
        /// </summary>
        /// <param name="data"></param>
        private void UpdateChannelStatus(byte[] data)
        {
            if (data.Length == 4)
            {
                string state = "started";
                if (Connector.Connecting)
                {
                    Connector.SetReady();
                    state = "restarted";
                }

                if ((data[0] & 0x01) > 0)
                {
                    if (!Channel1.Started) //Channel 1 should be started but isn't
                    {
                        Channel1.Started = true;
                        ConsoleWrite("Channel 1 " + state + ".");
                    }
                }
                else
                {
                    Channel1.Started = false;
                }

                if ((data[0] & 0x02) > 0)
                {
                    if (!Channel2.Started) //Channel 2 should be started but isn't
                    {
                        Channel2.Started = true;
                        ConsoleWrite("Channel 2 " + state + ".");
                    }
                }
                else
                {
                    Channel2.Started = false;
                }
            }
        }

        private static bool IsSuccessResponse(byte[] data)
        {
            return data.Length == 1 && data[0] == 0x01;
        }

        /* Response failure */
        private void Port_ResponseTimeout(object sender, int e)
        {
            switch ((MessageIDs)e)
            {
                case MessageIDs.eMI_GET_ACH1_CFG: ReadRequestTimeout("Channel1ConfigTimeout"); break;
                case MessageIDs.eMI_SET_ACH1_CFG: WriteRequestTimeout("Channel1ConfigTimeout"); break;
                case MessageIDs.eMI_GET_ACH2_CFG: ReadRequestTimeout("Channel2ConfigTimeout"); break;
                case MessageIDs.eMI_SET_ACH2_CFG: WriteRequestTimeout("Channel2ConfigTimeout"); break;
                case MessageIDs.eMI_SET_START: StartRequestTimeout("StartChannel1Timeout"); break;
                case MessageIDs.eMI_SET_STOP: StopRequestTimeout("StopChannel1Timeout"); break;
                case MessageIDs.eMI_SET_START_ALT: StartRequestTimeout("StartChannel2Timeout"); break;
                case MessageIDs.eMI_SET_STOP_ALT: StopRequestTimeout("StopChannel2Timeout"); break;
                case MessageIDs.eMI_GET_NEXT: StreamRequestTimeout("Channel1Timeout"); break;
                case MessageIDs.eMI_SET_NEXT_CH1_FRAME: StreamRequestTimeout("Channel1FrameTimeout"); break;
                case MessageIDs.eMI_GET_NEXT_ALT: StreamRequestTimeout("Channel2Timeout"); break;
                case MessageIDs.eMI_SET_NEXT_CH2_FRAME: StreamRequestTimeout("Channel2FrameTimeout"); break;
                case MessageIDs.eMI_SET_NOTIFY_CONFIG_CHANGE: NotificationRequestTimeout("ConfigChangeNotificationTimeout"); break;
                case MessageIDs.eMI_SET_SAVE_CONFIG: ConsoleWrite("Saving configuration to Receiver EEPROM timed out."); break;
                case MessageIDs.eMI_SET_MESSAGE_LOSS: NotificationRequestTimeout("MessageLossNotificationTimeout"); break;
                case MessageIDs.eMI_SET_BAUDRATE: WriteRequestTimeout("BaudRateTimeout"); break;
                case MessageIDs.eMI_SET_CAN_ID: WriteRequestTimeout(string.Format("CanIdTimeout {0:X}", ConfigRxID)); break;
                case MessageIDs.eMI_SET_CAN_ID_ALT: WriteRequestTimeout(string.Format("CanIdTimeout {0:X}", ConfigTxID)); break;
                case MessageIDs.eMI_GET_SERNUM: ReadRequestTimeout("SerailNumberTimeout"); break;
                case MessageIDs.eMI_GET_SW_VER: ReadRequestTimeout("SwVersionTimeout"); break;
                case MessageIDs.eMI_GET_STATUS: ReadRequestTimeout("StatusTimeout"); break;
            }
        }

        private void ReadRequestTimeout(string request)
        {
            ConsoleWrite("Read request timed out: " + request + ". Receiver reset!");
            if (Connector.IsConnected) Connector.Disconnect();
        }

        private void NotificationRequestTimeout(string request)
        {
            ConsoleWrite("Notification request timed out: " + request + ". Receiver reset!");
            if (Connector.IsConnected) Connector.Disconnect();
        }

        private void WriteRequestTimeout(string request)
        {
            ConsoleWrite("Write request timed out: " + request + ". Receiver reset!");
            if (Connector.IsConnected) Connector.Disconnect();
        }

        private void StartRequestTimeout(string request)
        {
            ConsoleWrite("Start request timed out: " + request + ". Are the channels running? Receiver reset!");
            if (Connector.IsConnected) Connector.Disconnect();
        }

        private void StopRequestTimeout(string request)
        {
            ConsoleWrite("Stop request timed out: " + request + ". Receiver reset!");
            if (Connector.IsConnected) Connector.Disconnect();
        }

        private void StreamRequestTimeout(string request)
        {
            ConsoleWrite("Streaming request timed out: " + request + ". Check bus connections. Receiver reset!");
            if (Connector.IsConnected) Connector.Disconnect();
        }

        private void ToggleConnection(object parameter)
        {
            if (port == null)
            {
                if (connector.SelectedConnection is CAN can)
                {
                    can.Rx_ID = RxID;
                    can.Tx_ID = TxID;
                    can.ExtID = ExtID;
                }

                Connector.Connect();
                stopWatch?.Reset();
                SlowMessages.Clear();
                Messages.Clear();
                ScrollToEnd = true;
            }
            else
            {
                TryWriteConfigToEEPROM();
                Connector.Disconnect();
                FwVersion = string.Empty;
                SerialNumber = string.Empty;
                IntSerialNumber = 0;
                EepromDirty = false;
            }
        }

        private void ToggleChannel1(object parameter)
        {
            if (!ChannelConfigDirty || Channel1.Started)
            {
                ToggleChannelStarted(1);
            }
            else
            {
                var result = MessageBox.Show("Channel configuration has been changed. Do you want to write it to the Receiver before starting Channel 1?", "Unsaved Changes", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    Channel1.WriteConfiguration(Port);
                }
                ToggleChannelStarted(1);
            }
        }

        private void ToggleChannel2(object parameter)
        {
            if (!ChannelConfigDirty || Channel2.Started)
            {
                ToggleChannelStarted(2);
            }
            else
            {
                var result = MessageBox.Show("Channel configuration has been changed. Do you want to write it to the Receiver before starting Channel 2?", "Unsaved Changes", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    Channel2.WriteConfiguration(Port);
                }
                ToggleChannelStarted(2);
            }
        }

        private void ToggleChannels(object parameter)
        {
            if (!(ChannelConfigDirty && !Channel1.Started) || Channel2.Started)
            {
                ToggleChannelStarted(0);
            }
            else
            {
                var result = MessageBox.Show("Channel configuration has been changed. Do you want to write it to the Receiver before starting the channels?", "Unsaved Changes", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    Channel1.WriteConfiguration(Port);
                    Channel2.WriteConfiguration(Port);
                }
                ToggleChannelStarted(0);
            }
        }

        private void WriteChannel1Configuration(object parameter)
        {
            Channel1.WriteConfiguration(Port);
            EepromDirty = true;
        }

        private void WriteChannel2Configuration(object parameter)
        {
            Channel2.WriteConfiguration(Port);
            EepromDirty = true;
        }

        private void WriteChannelsConfiguration(object parameter)
        {
            Channel1.WriteConfiguration(Port);
            Channel2.WriteConfiguration(Port);
            EepromDirty = true;
        }

        private void EnableConfigChangeNotification(object parameter) => Port.Send((byte)MessageIDs.eMI_SET_NOTIFY_CONFIG_CHANGE);

        private void WriteEeprom(object parameter) => WriteConfigToEEPROM();

        private void EnableMessageLossNotification(object parameter) => Port.Send((byte)MessageIDs.eMI_SET_MESSAGE_LOSS);

        private void WriteCanIdsCommand(object parameter) => WriteCanIds();

        private void WriteSentTxCanIdsCommand(object parameter) => WriteSentTxCanIds();

        private void SetBaudRateCommand(object parameter) => SetBaudRate((BaudRate)parameter);

        private void SendChannel1Frame(object parameter) => Channel1.SendFrame(Port, (byte[])parameter);

        private void SendChannel2Frame(object parameter) => Channel2.SendFrame(Port, (byte[])parameter);

        private void SendChannel1Next(object parameter)
        {
            Port.Send((byte)MessageIDs.eMI_SET_NEXT_CH1_FRAME, (byte[])parameter);
        }

        private void SendChannel2Next(object parameter)
        {
            Port.Send((byte)MessageIDs.eMI_SET_NEXT_CH2_FRAME, (byte[])parameter);
        }

        private void SendChannel1SlowNext(object parameter)
        {
            Port.Send((byte)MessageIDs.eMI_SET_NEXT_CH1_SLOW, (byte[])parameter);
        }

        private void SendChannel2SlowNext(object parameter)
        {
            Port.Send((byte)MessageIDs.eMI_SET_NEXT_CH2_SLOW, (byte[])parameter);
        }

        private void ClearMessages(object parameter)
        {
            stopWatch?.Reset();
            messages.Clear();
            ScrollToEnd = true;
            InvokePropertyChanged(nameof(Count));
        }

        private void ClearSlowMessages(object parameter)
        {
            slowMessages.Clear();
            ScrollToEnd = true;
            InvokePropertyChanged(nameof(CountSlow));
        }

        private void SaveMessages(object parameter) => SaveFrames(((DevExpress.Data.DataController)parameter).GetAllFilteredAndSortedRows().Cast<Message>());

        private void SaveSlowMessages(object parameter) => SaveFrames(((DevExpress.Data.DataController)parameter).GetAllFilteredAndSortedRows().Cast<Message>());

        private void SaveSensorMessages(object parameter) => SaveFrames(SensorMessages);

        private void SaveSensorDefinitions(object parameter) => SaveFrames(SensorDefinitions);

        private void LoadSensorDefinitionsCommand(object parameter) => LoadSensorDefinitions();

        private void SaveConfigurationCommand(object parameter) => SaveChannelsConfiguration();

        private void LoadConfigurationCommand(object parameter) => LoadChannelsConfiguration();

        private void ClearConsole(object parameter) => ConsoleData.Clear();

        private void ReadChannelsConfiguration(object parameter)
        {
            Channel1.ReadConfiguration(Port);
            Channel2.ReadConfiguration(Port);
        }

        private void WriteAnalogueChannel1Configuration(object parameter)
        {
            AnalogueChannel1.WriteConfiguration(Port);
            EepromDirty = true;
        }

        private void WriteAnalogueChannel2Configuration(object parameter)
        {
            AnalogueChannel2.WriteConfiguration(Port);
            EepromDirty = true;
        }

        private void WriteAnalogueChannelsConfiguration(object parameter)
        {
            AnalogueChannel1.WriteConfiguration(Port);
            AnalogueChannel2.WriteConfiguration(Port);
            EepromDirty = true;
        }

        private void ReadAnalogueChannelsConfiguration(object parameter)
        {
            AnalogueChannel1.ReadConfiguration(Port);
            AnalogueChannel2.ReadConfiguration(Port);
        }

        private Channel GetDataChannel(int id) => id == 1 ? channel1 : channel2;
    }
}
