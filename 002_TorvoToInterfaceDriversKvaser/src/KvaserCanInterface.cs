using TorvoTo.InterfaceDrivers.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using canlibCLSNET;
using NLog;

namespace TorvoTo.InterfaceDrivers.Kvaser
{
    /// <summary>
    /// An IInterface implementation for the Kvaser devices. Uses the .NET Canlib wrapper.
    /// </summary>
    public class KvaserCanInterface : IInterface
    {
        /// <summary>
        /// Callback triggered automatically by the receive thread of a CanInterface when it receives a new CanFrame.
        /// </summary>
        public event FrameReceivedDelegate FrameReceived;

        /// <summary>
        /// Callback triggered by the receive thread when a read error that isn't ignored occurs.
        /// </summary>
        public Action<InterfaceError> ReadError;

        //******************
        // Member Variables
        //******************

        private const int IoctlSetThrottleScaled = 41;
        private const int IoctlSetLocalTxEcho = 32;
        private const int IoctlSetTimerScale = 6;
        private const int UsbThrottleValue = 10;

        private Thread receiveThread;
        private static Logger Log = LogManager.GetCurrentClassLogger();
        public static KvaserInterfaceFactory Factory = new KvaserInterfaceFactory();

        private int receiveHandle;  //The handle of the channel used by the receive thread.
        private int canHandle; //The handle of the channel used to configure and transmit.
        private CancellationTokenSource source;
        private CancellationToken token;

        private InterfaceConfigBase configuration;

        private EventWaitHandle deviceReady;
        private EventWaitHandle listenerReady;
        private EventWaitHandle readingFinished;

        private int readErrorCounter;
        private bool forceTermination;
        private bool _isConnected;

        //The state of the connection with the interface.
        public bool IsConnected
        {
            get { return _isConnected; }
            private set { _isConnected = value; }
        }

        private string _name;

        /// <summary>
        /// The name given to a CanInterface.
        /// </summary>
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        private int _channelId;

        /// <summary>
        /// The Kvaser channel number used. Is set automatically by the KvaserInterfaceFactory.
        /// </summary>
        public int ChannelID
        {
            get { return _channelId; }
            private set { _channelId = value; }
        }

        private long _serialNumber;

        /// <summary>
        /// The serial number of the Kvaser device supervised by the CanInterface. Set only at the creation of the class.
        /// </summary>
        public long SerialNumber
        {
            get { return _serialNumber; }
            private set { _serialNumber = value; }
        }

        /// <summary>
        /// An instance of the InterfaceConfigBase class. Can hold additional configuration values that can't be found anywhere else.
        /// </summary>
        public InterfaceConfigBase Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                // Configuration is read by Connect and by the receive thread, so changing it while
                // connected is refused.
                if (IsConnected)
                {
                    throw new KvaserException("Can't set interface configuration while it is connected.", this);
                }
                configuration = value;
            }
        }

        private KvaserSystemConfig _systemConfiguration = new KvaserSystemConfig { UsbThrottle = UsbThrottleValue };

        /// <summary>
        /// An instance of KvaserSystemConfig class. Can hold additional configuration values that can't be found anywhere else.
        /// For the moment, KvaserSystemConfig holds only the USB throttle value.
        /// </summary>
        public KvaserSystemConfig SystemConfiguration
        {
            get
            {
                return _systemConfiguration;
            }
            set
            {
                _systemConfiguration = value;
            }
        }

        private List<InterfaceError> _ignoredReadErrors;

        /// <summary>
        /// A list of loggable read errors, the receive thread is ignoring.
        /// </summary>
        public List<InterfaceError> IgnoredReadErrors
        {
            get { return _ignoredReadErrors; }
            set { _ignoredReadErrors = value; }
        }

        //Getter for the Configuration as a CanInterfaceConfig, only for the Kvaser interface.
        private CanInterfaceConfig CanInterfaceConfiguration
        {
            get { return configuration as CanInterfaceConfig; }
            set { configuration = value; }
        }

        //Getter for the Configuration as a CanFDInterfaceConfig, only for the Kvaser interface.
        private CanFDInterfaceConfig CanFDInterfaceConfiguration
        {
            get
            {
                return configuration as CanFDInterfaceConfig;
            }
            set
            {
                configuration = value;
            }
        }

        private bool _isOpen;

        /// <summary>
        /// The current state of the CanInterface instance. Indicates if the device is open, closed, opened, or if it encountered an error.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            private set { _isOpen = value; }
        }

        //********
        // Methods
        //********

        /// <summary>
        /// Static Method acting as a constructor proxy.
        /// </summary>
        /// <param name="id">The value given to id has to be included between 0 and NumberOfChannels.</param>
        /// <returns>It returns an instance of KvaserCanInterface.</returns>
        public static KvaserCanInterface Create(string name, int id, long serialNumber)
        {
            // Valid ids run from 0 to NumberOfChannels minus 1; for example, with 2 channels, ids
            // 0 and 1 pass and 2 throws.
            if ((id < KvaserInterfaceFactory.NumberOfChannels) && (id >= 0))
            {
                return new KvaserCanInterface(name, id, serialNumber);
            }
            else
            {
                throw new KvaserException(string.Format("Channel index value: {0} is invalid.", id), (Exception)null);
            }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="index">Id number used by CanLib to identify a device with several channels.</param>
        private KvaserCanInterface(string name, int index, long serialNumber)
        {
            // Loads available channels
            Canlib.canInitializeLibrary();

            // -1 marks a handle as not open; Open, Connect, Close and the receive thread all test
            // the sign of the handle.
            receiveHandle = canHandle = -1;
            listenerReady = new EventWaitHandle(false, EventResetMode.AutoReset);
            //Create a new channel configuration

            Name = name;
            ChannelID = index;
            SerialNumber = serialNumber;

            _ignoredReadErrors = new List<InterfaceError>();

            this.configuration = new CanInterfaceConfig();

            deviceReady = new EventWaitHandle(false, EventResetMode.AutoReset);
            source = new CancellationTokenSource();
            token = source.Token;
            receiveThread = new Thread(this.ReceiveLoop);
            receiveThread.IsBackground = true;
            readingFinished = new EventWaitHandle(false, EventResetMode.AutoReset);
        }

        /// <summary>
        /// Translate a bit rate in bit/s into Kvaser enumeration (negative value).
        /// Also returns "bitrate" if the value has no Kvaser constant.
        /// This is OK since Kvaser documentation says: Available baudrates in bits/second (those commented with a 'k' or 'M' means "times 1000" or  "times 1000000" respectively) are between 1k-1M both values inclusive as well as the listed baudrates in the Constants .
        /// </summary>
        /// <param name="bitrate">The value of "bitrate" to be translated into Kvaser enumeration.</param>
        /// <returns>It returns the translation of "bitrate" parameter in Kvaser enumeration (negative value).</returns>
        public int TranslateBaudRateToKvaserEnum(int bitrate)
        {
            switch (bitrate)
            {
                case 10000: return Canlib.canBITRATE_10K;
                case 83000: return Canlib.canBITRATE_83K;
                case 62000: return Canlib.canBITRATE_62K;
                case 100000: return Canlib.canBITRATE_100K;
                case 125000: return Canlib.canBITRATE_125K;
                case 250000: return Canlib.canBITRATE_250K;
                case 500000: return Canlib.canBITRATE_500K;
                case 1000000: return Canlib.canBITRATE_1M;
                default: return bitrate;
            }
        }

        /// <summary>
        /// Translate a bit rate in bit/s into Kvaser enumeration (negative value).
        /// Also returns "bitrate" if the value has no Kvaser constant.
        /// This is OK since Kvaser documentation says: Available baudrates in bits/second (those commented with a 'k' or 'M' means "times 1000" or  "times 1000000" respectively) are between 1k-1M both values inclusive as well as the listed baudrates in the Constants .
        /// </summary>
        /// <param name="bitrate">The value of "bitrate" to be translated into Kvaser enumeration.</param>
        /// <returns>It returns the translation of "bitrate" parameter in Kvaser enumeration (negative value).</returns>
        public int TranslateFdBaudRateToKvaserEnum(int bitrate)
        {
            switch (bitrate)
            {
                case 500000: return Canlib.canFD_BITRATE_500K_80P;
                case 1000000: return Canlib.canFD_BITRATE_1M_80P;
                case 2000000: return Canlib.canFD_BITRATE_2M_80P;
                case 4000000: return Canlib.canFD_BITRATE_4M_80P;
                case 8000000: return Canlib.canFD_BITRATE_8M_60P;
                default: return bitrate;
            }
        }

        //Opens a channel to the bus and initializes driver
        public InterfaceResult Open()
        {
            Log.Info("Opening KvaserCanInterface: " + this.ToString() + "...");

            //if canHandle wasn't created yet.
            if (canHandle < 0)
            {
                //Create a valid handle to the canlib channel
                canHandle = Canlib.canOpenChannel(ChannelID, (CanInterfaceConfiguration is CanFDInterfaceConfig) ? Canlib.canOPEN_ACCEPT_VIRTUAL | (CanFDInterfaceConfiguration.FDType == FDType.ISO_Enabled ? Canlib.canOPEN_CAN_FD : Canlib.canOPEN_CAN_FD_NONISO) : Canlib.canOPEN_ACCEPT_VIRTUAL);

                // A negative handle is a canlib error code, and canHandle keeps it, so the next
                // Open tries again.
                if (canHandle < 0)
                {
                    Log.Debug("Opening channel failed " + ToString() + ".");
                    return InterfaceResult.CANCHANNELERROR;
                }
                else
                {
                    if (configuration.SilentMode)
                    {
                        // Silent mode is applied at open, before any bus params or bus on, so the
                        // channel never drives the bus; on failure the handle is closed and reset
                        // to -1 so Open can be tried again.
                        Canlib.canStatus status = Canlib.canSetBusOutputControl(canHandle, Canlib.canDRIVER_SILENT);
                        if (status < 0)
                        {
                            Canlib.canClose(canHandle);
                            canHandle = -1;
                            Log.Error("Opening channel failed " + ToString() + ".");
                            return status.ResultTranslator();
                        }
                    }
                }
            }
            else
            {
                Log.Error(string.Format("Can't CanInterface Open() {0} because it's already connected: {1}.", ToString(), InterfaceResult.CANINTERFACEALREADYCONNECTED));
                return InterfaceResult.CANINTERFACEALREADYCONNECTED;
            }

            IsOpen = true;

            Log.Info("CanInterface: " + ToString() + " is successfully opened.");
            return InterfaceResult.NOERROR;
        }

        //Handles all the init process, keep the thread open until close is called.
        public InterfaceResult Connect()
        {
            Log.Info("Connecting KvaserCanInterface: " + ToString() + "...");
            if (IsConnected)
            {
                Log.Error("Can't connect {0} because it's already connected.", this);
                return InterfaceResult.CANINTERFACEALREADYCONNECTED;
            }
            //Check that the channel was opened
            if (canHandle >= 0)
            {
                //Set the bit rate parameters for the desired bitrate
                Canlib.canStatus status = Canlib.canSetBusParams(canHandle, TranslateBaudRateToKvaserEnum(CanInterfaceConfiguration.BaudRate), CanInterfaceConfiguration.Tseg1, CanInterfaceConfiguration.Tseg2, CanInterfaceConfiguration.SynchronizationJumpWidth, CanInterfaceConfiguration.NoSamp, 0);
                if (status < 0)
                {
                    Log.Error("Init CAN failed " + this.ToString() + ", error: " + status + ".");
                    return status.ResultTranslator();
                }

                // A negative UsbThrottle leaves the device's own value; a failure is logged
                // without stopping the connect.
                if (SystemConfiguration?.UsbThrottle >= 0)
                {
                    status = Canlib.canIoCtl(canHandle, IoctlSetThrottleScaled, SystemConfiguration.UsbThrottle);

                    if (status < 0)
                    {
                        Log.Error("Set usb throttle failed with device " + this.ToString() + ", error: " + status + ".");
                    }
                }

                if (configuration is CanFDInterfaceConfig)
                {
                    // The FD data-phase rate is set after the arbitration rate and before bus on,
                    // so the channel joins the bus with both already set.
                    status = Canlib.canSetBusParamsFd(canHandle, TranslateFdBaudRateToKvaserEnum(CanFDInterfaceConfiguration.DataPhaseBaudRate), CanFDInterfaceConfiguration.Tseg1_FD, CanFDInterfaceConfiguration.Tseg2_FD, CanFDInterfaceConfiguration.SynchronizationJumpWidth_FD);
                    if (status < 0)
                    {
                        Log.Error("Init CAN FD with device " + this.ToString() + " failed, error: " + status + ".");
                        return status.ResultTranslator();
                    }
                }

                //Bus on channel
                status = Canlib.canBusOn(canHandle);
                if (status < 0)
                {
                    Log.Error("Setting bus on failed, error: " + status + ".");
                    return status.ResultTranslator();
                }

                // IsConnected is set before StartListener because ReceiveLoop checks it at
                // entry and otherwise takes the error branch.
                IsConnected = true;
                try
                {
                    StartListener();
                }
                catch (ThreadStateException)
                {
                    //Last thread work hasn't finish exception.
                    throw new KvaserException("Can't connect device.", (Exception)null);
                }
                // The counter is reset before the wait, so it starts at zero for each connection.
                readErrorCounter = 0;
                // Waits until the receive thread has opened its handle and gone bus on, so no
                // frame is read before Connect returns NOERROR; a failed setup clears IsConnected.
                deviceReady.WaitOne();
                deviceReady.Reset();
                if (!IsConnected)
                {
                    Canlib.canBusOff(canHandle);
                    return InterfaceResult.CANCHANNELERROR;
                }
            }
            else
            {
                Log.Error("Connecting failed, Open wasn't called on {0}.", this);
                return InterfaceResult.CANINTERFACENOTOPEN;
            }

            Log.Info("CanInterface: " + ToString() + " is successfully connected.");
            return InterfaceResult.NOERROR;
        }

        /// <summary>
        /// Closes thread by CancellationToken and sets the bus off.
        /// </summary>
        public InterfaceResult Disconnect()
        {
            Log.Info("Disconnecting CanInterface: " + this.ToString() + "...");

            if (!IsConnected)
            {
                Log.Error("Can't disconnect device because it isn't connected. {0}.", this);
                return InterfaceResult.CANINTERFACENOTCONNECTED;
            }

            // The receive thread is stopped before canHandle goes bus off, so reading ends before
            // the transmit channel leaves the bus.
            TerminateListener();

            Canlib.canStatus status = Canlib.canBusOff(canHandle);
            // A failed bus off is only logged, and IsConnected is still cleared so Close can go
            // on.
            if (status < 0)
            {
                Log.Info("Setting bus status offline failed " + this.ToString() + ", error: " + status + ".");
            }

            IsConnected = false;
            Log.Info("CanInterface: " + this.ToString() + " is successfully disconnected.");
            return InterfaceResult.NOERROR;
        }

        /// <summary>
        /// Close the handle of the device, allowing it to be used by some other system.
        /// </summary>
        public InterfaceResult Close()
        {
            Log.Info("Closing CanInterface: " + ToString() + "...");

            //Check that canHandle is not released.
            if (canHandle < 0)
            {
                Log.Error("Can't close device because current CanInterface is not open.");
                return InterfaceResult.CANNOTOPENERROR;
            }

            //Release channel.
            Canlib.canStatus status = Canlib.canClose(canHandle);
            if (status < 0)
            {
                Log.Error("Closing channel failed, error: " + status + ".");
                return status.ResultTranslator();
            }
            // The handle is reset only after a successful close, so a failed close leaves the
            // interface open and Close can be called again.
            canHandle = -1;
            IsOpen = false;

            Log.Info("CanInterface: " + ToString() + " is successfully closed.");
            return InterfaceResult.NOERROR;
        }

        /// <summary>
        /// Writes synchronously a CAN message to a CAN queue.
        /// </summary>
        /// <returns>It returns "true" if there is no error during writing, false otherwise.</returns>
        public InterfaceResult TransmitWriteSync()
        {
            // Blocks until the transmit queue is empty or WriteTimeout runs out; a timeout comes
            // back as a negative status and is translated, not thrown.
            Canlib.canStatus status = Canlib.canWriteSync(canHandle, CanInterfaceConfiguration.WriteTimeout);
            if (status < 0)
            {
                Canlib.canGetErrorText(status, out var error);
                Log.Error("Write synchronized error: " + error);
            }
            return status.ResultTranslator();
        }

        /// <summary>
        /// Sends synchronously a CAN Frame, then writes synchronously a CAN message to a CAN queue.
        /// </summary>
        /// <param name="frame">The CanFrame to be sent.</param>
        public InterfaceResult TransmitFrame(FrameBase frame, bool ignoreWriteSync = false)
        {
            // A frame that is neither CanFDFrame nor CanFrame gives a null after the cast, so a
            // null reference exception is raised here.
            Canlib.canStatus status =
                Canlib.canWrite(canHandle, frame.Identifier, frame.Data, frame.FrameLength,
                frame is CanFDFrame ? (frame as CanFDFrame).GetKvaserFlags() : (frame as CanFrame).GetKvaserFlags());
            if (status < 0)
            {
                Canlib.canGetErrorText(status, out var error);
                throw new KvaserException("TransmitFrame error: " + error + ".", (Exception)null);
            }

            // With ignoreWriteSync the call returns right after queuing and does not wait for the
            // frame to be sent.
            return ignoreWriteSync ? status.ResultTranslator() : TransmitWriteSync();
        }

        /// <summary>
        /// Only used by the receive thread when opened.
        /// Loop continuously checking received messages and counters.
        /// </summary>
        private void ReceiveLoop()
        {
            if (canHandle >= 0 && IsConnected)
            {
                Log.Info("CAN Interface: " + this.ToString() + " started reading.");

                // The receive thread opens its own handle on the same channel with the same flags
                // as Open, so reads happen on receiveHandle while canHandle stays free for
                // configuration and transmit.
                receiveHandle = Canlib.canOpenChannel(ChannelID, (CanInterfaceConfiguration is CanFDInterfaceConfig) ? Canlib.canOPEN_ACCEPT_VIRTUAL | (CanFDInterfaceConfiguration.FDType == FDType.ISO_Enabled ? Canlib.canOPEN_CAN_FD : Canlib.canOPEN_CAN_FD_NONISO) : Canlib.canOPEN_ACCEPT_VIRTUAL);
                if (receiveHandle < 0)
                {
                    throw new KvaserException("Read thread initializing failed.", this);
                }
                //receiveHandle bus on
                Canlib.canStatus status = Canlib.canBusOn(receiveHandle);

                if (status < 0)
                {
                    Canlib.canClose(receiveHandle);
                    receiveHandle = -1;
                    throw new KvaserException("Bus set on failed.", status, this, null);
                }

                if (!CanInterfaceConfiguration.TxEcho)
                {
                    // With TxEcho off, local echo is turned off on the receive handle only, so
                    // frames sent through canHandle do not come back through the receive loop.
                    status = Canlib.canIoCtl(receiveHandle, IoctlSetLocalTxEcho, 0);
                    if (status < 0)
                    {
                        // If the TX echo configuration does not succeed, we need to call bus off
                        Canlib.canStatus busOffStatus = Canlib.canBusOff(receiveHandle);
                        Canlib.canClose(receiveHandle);
                        receiveHandle = -1;
                        throw new KvaserException("Device TX echo configuration failed.", status, this, busOffStatus < 0 ? new KvaserException("Bus off failed on dummy channel.", status, this, null) : null);
                    }
                }

                // The return status of this call is not checked, so a failure here does not stop
                // reading.
                Canlib.canIoCtl(receiveHandle, IoctlSetTimerScale, 1);

                // Connect blocks on deviceReady, so this Set must come after every setup step; if
                // setup throws first, StartListener's thread signals it with IsConnected cleared.
                deviceReady.Set();

                //Loop reading messages, events and counters.
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        int id, dlc, flags;
                        long time;
                        // The buffer is 64 bytes, the largest CAN FD payload, so one buffer fits
                        // both classic and FD frames; a new one is made per read because the frame
                        // keeps the copied slice.
                        byte[] msg = new byte[64];
                        // canReadWait blocks at most 50 ms, so the cancellation token is checked
                        // at least that often and TerminateListener's 2 second join normally sees
                        // the loop exit.
                        status = Canlib.canReadWait(receiveHandle, out id, msg, out dlc, out flags, out time, 50); // The CancellationToken is checked every 50ms
                        if (status >= 0)
                        {
                            // Copy just the data, and not the empty bytes.
                            byte[] data = new byte[dlc];
                            // dlc is used as the byte count here, so a 12-byte FD frame gives a
                            // 12-element data array taken from the first 12 bytes of msg.
                            Array.Copy(msg, 0, data, 0, dlc);

                            FrameBase frame;
                            if (((Helper.Flags)flags).HasFlag(Helper.Flags.FDF))
                            {
                                frame = new CanFDFrame(id, data, time, flags);
                                (frame as CanFDFrame).ResolveKvaserFlags(flags);
                            }
                            else
                            {
                                frame = new CanFrame(id, data, time, flags);
                                (frame as CanFrame).ResolveKvaserFlags(flags);
                            }

                            FrameReceived?.Invoke(frame);
                        }
                        else
                        {
                            // Read errors are passed on only when absent from IgnoredReadErrors; a
                            // timeout with no frame comes back as a negative status, so it fires
                            // ReadError every 50 ms unless that status is in the list.
                            if (!IgnoredReadErrors.Contains(status))
                            {
                                ReadError?.Invoke(status);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception from a frame handler or from frame building is logged and
                        // reading goes on, so a throwing FrameReceived or ReadError subscriber
                        // neither kills the thread nor stops reception.
                        Log.Error(e, "Receive handler failed on " + this.ToString() + ".");
                    }
                }

                // A forced termination skips bus off on the receive handle, leaving
                // receiveHandle as it was.
                if (!forceTermination)
                {
                    status = Canlib.canBusOff(receiveHandle);
                    Canlib.canClose(receiveHandle);
                    receiveHandle = -1;
                    if (status < 0)
                    {
                        throw new KvaserException("Bus set off failed.", status, this, null);
                    }
                }
            }
            else
            {
                // This branch runs when the thread starts without an open, connected channel;
                // cancelling first lets a waiting caller see the listener as stopped.
                source.Cancel();
                receiveHandle = -1;
                //If the connection was never open or was terminated
                if (canHandle < 0)
                {
                    throw new KvaserException("Can't connect since the channel id doesn't exist.", this);
                }
                else if (IsConnected)
                {
                    throw new KvaserException("Can't connect while the previous algorithm thread is still alive.", this);
                }
            }

            Log.Info("CAN Interface: " + this.ToString() + " stopped reading.");
            // The thread clears IsConnected on every exit path, including a cancel caused by a
            // handler exception, so the flag follows the receive loop and not just Disconnect.
            IsConnected = false;
        }

        /// <summary>
        /// Closes the thread by cancellation token and end process with a terminate message.
        /// </summary>
        /// <param name="forced"> Boolean variable used to forcibly cancel the thread not waiting for the current buffer to fill up, do not call bus off. The forcibly mode should be used to end a infinite settled filter loop.</param>
        public void TerminateListener(bool forced = false)
        {
            // This is stored before the cancel so the loop sees the right value when it exits and
            // decides whether to set bus off.
            forceTermination = forced;
            source.Cancel();

            if (receiveThread.IsAlive)
            {
                //waits the thread to die.
                receiveThread.Join(TimeSpan.FromSeconds(2));

                if (receiveThread.IsAlive)
                    receiveThread.Abort();
            }
        }

        /// <summary>
        /// Start the thread that reads forever unless it is canceled.
        /// </summary>
        public void StartListener()
        {
            // A new thread and token source are made on every start because a finished Thread
            // cannot be restarted and a cancelled token stays cancelled.
            receiveThread = new Thread(() =>
            {
                try
                {
                    ReceiveLoop();
                }
                catch (KvaserException)
                {
                    // The exception has logged itself; a failed setup wakes Connect, which reports it.
                    IsConnected = false;
                    if (!token.IsCancellationRequested)
                        deviceReady.Set();
                }
            });
            receiveThread.IsBackground = true;
            source = new CancellationTokenSource();
            token = source.Token;
            receiveThread.Start();
        }

        //Convert KvaserCanInterface to string.
        public override string ToString()
        {
            return string.Format("{0} (channelId: {1}, serialNumber: {2})", Name, ChannelID, SerialNumber);
        }
    }
}
