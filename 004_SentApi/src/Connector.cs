/*
 * Manages choosing and opening a connection. It lists the ports for the selected interface, offers
 * the bit rates that belong to that interface, and wraps Connect and Disconnect on the chosen
 * IPort with notifications. Changing SelectedInterface raises notices for the list properties, so
 * bound views read them again. Reading AvailableConnections rebuilds the list and may pick a
 * default. After Connect, a transmit failure on the port calls Disconnect, which unhooks that
 * handler, closes the port and clears ChannelsReady and Connecting.
 */
using TorvoTo.InterfaceDrivers.Common;
using TorvoTo.InterfaceDrivers.Kvaser;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.IO.Ports;

namespace SentApi
{
    public class Connector : ModelBase
    {
        const BaudRate DefaultRs232BaudRate = SentApi.BaudRate.RS232_115200;
        const BaudRate DefaultCanBaudRate = SentApi.BaudRate.CAN_500K;

        private InterfaceType selectedInterface = InterfaceType.RS232;
        private BaudRate baudRate;
        private IPort selectedConnection = null;
        private bool channelsReady = false;

        private bool connecting = false;

        /// <summary>
        /// These are public delegate fields, so callers can assign or combine handlers directly.
        /// </summary>
        public EventHandler<Message> DataReceived;

        public EventHandler<IPort> Connected;
        public EventHandler Disconnected;

        #region Port selection

        bool available = false;
        public InterfaceType SelectedInterface
        {
            get { return selectedInterface; }
            set
            {
                selectedInterface = value;
                InvokePropertyChanged(nameof(SelectedInterface));
                InvokePropertyChanged(nameof(AvailableConnections));
                InvokePropertyChanged(nameof(AvailableBaudRate));
                InvokePropertyChanged(nameof(IsCan));
                InvokePropertyChanged(nameof(IsRs));
            }
        }

        /// <summary>
        /// Rebuilt on every read. Each read while not connected also resets SelectedConnection to
        /// the first entry, and every read updates Available, so binding to it has side effects.
        /// </summary>
        public ObservableCollection<IPort> AvailableConnections
        {

            get
            {
                ObservableCollection<IPort> output = new ObservableCollection<IPort>();
                switch (selectedInterface)
                {
                    case InterfaceType.RS232:
                        // One RS232 wrapper is created per serial port name reported by the
                        // system.
                        string[] ports = SerialPort.GetPortNames();
                        foreach (string p in ports)
                        {
                            RS232 item = new RS232(p);
                            output.Add(item);
                        }
                        break;
                    case InterfaceType.CAN:
                        KvaserInterfaceFactory kvaserInterfaceFactory = new KvaserInterfaceFactory();
                        var interfaces = KvaserCanInterface.Factory.GetInterfaces();
                        foreach (IInterface interf in interfaces)
                        {
                            CAN item = new CAN(interf as KvaserCanInterface);
                            output.Add(item);
                        }
                        break;
                    default:
                        break;
                }
                if (output.Count > 0)
                {
                    Available = true;
                    if (!IsConnected)
                        SelectedConnection = output[0]; //set default value

                }
                else
                {
                    Available = false;

                }
                return output;

            }

        }

        public ObservableCollection<KeyValuePair<string, BaudRate>> AvailableBaudRate
        {
            get
            {
                ObservableCollection<KeyValuePair<string, BaudRate>> output = new ObservableCollection<KeyValuePair<string, BaudRate>>();

                foreach (BaudRate val in Enum.GetValues(typeof(BaudRate)))
                {

                    // Each BaudRate member's DisplayAttribute gives its label in Name, and its
                    // ResourceType names the interface class it belongs to.
                    var attribute = val.GetAttributeOfType<DisplayAttribute>();                


                    switch (selectedInterface)
                    {
                        case InterfaceType.RS232:

                            if (attribute.ResourceType == typeof(RS232))
                            {
                                output.Add(new KeyValuePair<string, BaudRate>(attribute.Name, val));
                            }
                            break;
                        case InterfaceType.CAN:
                            if (attribute.ResourceType == typeof(CAN))
                            {
                                // CAN rates below 125K are left out of the list.
                                if (val < SentApi.BaudRate.CAN_125K)
                                    continue;
                                output.Add(new KeyValuePair<string, BaudRate>(attribute.Name, val));
                            }
                            break;
                    }
                }
                return output;
            }
        }

        public BaudRate? BaudRate
        {
            get { return baudRate; }
            set
            {
                // A null value falls back to the default rate of the interface, so the stored rate
                // is never null.
                this.baudRate = value ?? (this.SelectedInterface == InterfaceType.CAN ? DefaultCanBaudRate : DefaultRs232BaudRate);
                InvokePropertyChanged(nameof(BaudRate));
                InvokePropertyChanged(nameof(Available));
            }
        }

        public bool Available
        {
            // BaudRate wraps a non-nullable field, so it never reads as null, and the result
            // depends only on SelectedConnection.
            get { return BaudRate != null && SelectedConnection != null; }
            private set
            {
                available = value;
                InvokePropertyChanged(nameof(Available));
            }
        }

        public IPort SelectedConnection
        {
            get
            {
                return selectedConnection;
            }
            set
            {
                selectedConnection = value;
                InvokePropertyChanged(nameof(SelectedConnection));
                InvokePropertyChanged(nameof(Available));
            }
        }

        #endregion

        public bool IsCan { get => SelectedInterface == InterfaceType.CAN; }
        public bool IsRs { get => SelectedInterface == InterfaceType.RS232; }
        /// <summary>
        /// False when no connection is selected.
        /// </summary>
        public bool IsConnected { get => SelectedConnection != null ? SelectedConnection.IsConnected : false; }

        public bool ChannelsReady { get => channelsReady; set => OnPropertyChanged(ref channelsReady, value); }

        public bool Connecting { get => connecting; set => OnPropertyChanged(ref connecting, value); }

        public void RefreshAvailableConnections()
        {
            InvokePropertyChanged(nameof(AvailableConnections));
        }

        public void Connect()
        {

            Connecting = true;

            // Uses the stored rate; if BaudRate was never set, this is the enum's default value.
            // Connected is raised whatever the outcome, and IsConnected reports the real state.
            selectedConnection.Connect(baudRate);
            // Disconnect removes this handler, so repeated connect and disconnect cycles do not
            // stack it.
            selectedConnection.TransmittingFailed += SelectedConnection_TransmittingFailed;
            Connected?.Invoke(this, selectedConnection);

            InvokePropertyChanged(nameof(IsConnected));
        }

        private void SelectedConnection_TransmittingFailed(object sender, EventArgs e)
        {
            Disconnect();
        }

        public void Disconnect()
        {
            // Order of steps: unhook the failure handler, close the port, notify, then clear the
            // ready and connecting flags.
            selectedConnection.TransmittingFailed -= SelectedConnection_TransmittingFailed;
            selectedConnection.Disconnect();
            Disconnected?.Invoke(this, EventArgs.Empty);
            InvokePropertyChanged(nameof(IsConnected));
            ChannelsReady = false;

            Connecting = false;
        }

        public void SetReady()
        {
            // ChannelsReady is set only while connected, but Connecting is cleared in both cases.
            if (IsConnected)
            {
                ChannelsReady = true;

            }
            Connecting = false;
        }
    }
}
