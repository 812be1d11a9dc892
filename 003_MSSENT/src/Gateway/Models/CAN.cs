/*
 * Wraps a Kvaser CAN interface as a gateway port. Send prepends a command byte, transmits on Tx_ID
 * and starts a response timer from the Port base. Frames arriving on Rx_ID are split into a reply
 * id and payload, cancel the matching timer and are passed on through DataReceived. The Read and
 * Set methods are fixed commands built on Send.
 */
namespace MS.SENT.Gateway.Models
{
    using System;
    using System.Collections.Generic;
    using TorvoTo.InterfaceDrivers.Common;
    using TorvoTo.InterfaceDrivers.Kvaser;

    public class CAN : Port, IPort
    {
        public const uint DEFAULT_TX_ID = 0x123;
        public const uint DEFAULT_RX_ID = 0x321;
        public const byte DEFAULT_SAMPLE_POINT = 0x55;

        /// <summary>
        /// The Transmit Arbitration ID.
        /// </summary>
        public uint Tx_ID { get; set; } = DEFAULT_TX_ID;

        /// <summary>
        /// The Receive Arbitration ID. Should match the Tx_ID in the Gateway.
        /// </summary>
        public uint Rx_ID { get; set; } = DEFAULT_RX_ID;
        public bool ExtID { get; set; } = false;

        private KvaserCanInterface _kvaserCanInterface;

        public event EventHandler TransmittingFailed;

        /// <summary>
        /// A delegate property, not an event, so assigning it replaces any handler already set.
        /// </summary>
        public EventHandler<DataEventArgs> DataReceived { get; set; }
        public string PortName => _kvaserCanInterface.Name;

        public bool IsConnected => _kvaserCanInterface.IsConnected;

        public CAN(KvaserCanInterface kvaserInterface)
        {
            _kvaserCanInterface = kvaserInterface;
            _kvaserCanInterface.FrameReceived += Kvaser_DataReceived;
        }

        private void Kvaser_DataReceived(FrameBase frame)
        {
            if (frame.Identifier != Rx_ID)//Ignore our own transmitted messages
                return;

            var canFrame = frame as CanFrame;
            var data = new byte[] { };
            // Byte 0 of a reply is the command id it answers and the rest is the payload; a
            // one-byte frame gives an empty payload.
            var id = canFrame.Data[0];

            if (canFrame.Data.Length > 1)
            {
                data = canFrame.Data.SubArray(1, canFrame.Data.Length - 1);
            }
           

            // Cancels the oldest pending timeout queued for this id by Send, before handlers run.
            RemoveTimer(id);
            DataReceived?.Invoke(this, new DataEventArgs(id, data, (long)canFrame.Timestamp.TotalMilliseconds));
        }

        public void Connect(BaudRate baudRate)
        {
            // Settings are applied before Open; if Open or Connect fails, the method returns
            // without raising the IsConnected change.
            var cfg = _kvaserCanInterface.Configuration as CanInterfaceConfig;
            cfg.BaudRate = (int)baudRate;
            cfg.WriteTimeout = 1000;
            cfg.TxEcho = false;

            if (_kvaserCanInterface.Open() != InterfaceResult.Success)
                return;
            if (_kvaserCanInterface.Connect() != InterfaceResult.Success)
                return;
            InvokePropertyChanged(nameof(IsConnected));
        }

        public void Disconnect()
        {
            // Timers are cleared first so pending requests raise no timeouts after disconnecting;
            // any failure is swallowed and IsConnected is still announced.
            try
            {
                ClearTimers();
                if (_kvaserCanInterface.IsConnected) _kvaserCanInterface?.Disconnect();
                if (_kvaserCanInterface.IsOpen) _kvaserCanInterface?.Close();
            }
            catch
            {
                
            }
            finally
            {
                InvokePropertyChanged(nameof(IsConnected));
            }
        }

        public void ReadHW()
        {
            Send(0x5B);
        }

        public void ReadSN()
        {
            Send(0x5A);
        }

        public void ReadSW()
        {
            Send(0x5C);
        }

        public void ReadStatus()
        {
            Send(0x5D);
        }

        public void Send(byte id, params byte[] data)
        {
            var dataList = new List<byte>(data);

            dataList.Insert(0, id);

            var transmitFrame = new CanFrame((int)Tx_ID, dataList.ToArray());
            transmitFrame.IsExtended = ExtID;

            // The timer is queued before transmitting, so a fast reply finds it; it stays queued
            // when transmission fails, so for a nonzero id TransmittingFailed can be followed by a
            // ResponseTimeout.
            AddTimer(id);
            var packetNotSent = _kvaserCanInterface.TransmitFrame(transmitFrame) != InterfaceResult.Success;

            if (packetNotSent)
            {
                TransmittingFailed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void StartChannel(int id)
        {
        }

        public override string ToString()
        {
            return PortName;
        }

        public void SetRxID(uint id)
        {
            // BitConverter uses the host byte order, little-endian on common platforms, so 0x321
            // is sent as 21 03 00 00 after the command byte.
            var data = BitConverter.GetBytes(id);
            Send(0x57, data);
        }

        public void SetTxID(uint id)
        {
            var data = BitConverter.GetBytes(id);
            Send(0x55, data);
        }
        public void SetBaudRate(BaudRate baudRate)
        {
            // The payload is the baud rate as four host-order bytes followed by
            // DEFAULT_SAMPLE_POINT, five bytes in all.
            var data = new byte[5];

            BitConverter.GetBytes((int) baudRate).CopyTo(data, 0);

            data[4] = DEFAULT_SAMPLE_POINT;

            Send(0x51, data);
        }
    }
}
