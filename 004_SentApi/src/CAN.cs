/*
 * Wraps a CAN interface as an IPort. Each command goes out as one frame on Tx_ID whose first data
 * byte is the command id and whose remaining bytes are the payload. Incoming frames are filtered
 * by Rx_ID and split back into command and payload. The pending timer for that command is then
 * removed, and DataReceived is raised with the frame timestamp in milliseconds. Send adds a timer
 * per command through the Port base before transmitting, and a failed transmit raises
 * TransmittingFailed. The helper methods encode ids and the bit rate as BitConverter-ordered
 * payloads for the device's configuration commands.
 */
using TorvoTo.InterfaceDrivers.Common;
using TorvoTo.InterfaceDrivers.Kvaser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SentApi
{
    public class CAN : Port, IPort
    {
        public const uint DEFAULT_TX_ID = 0x123;
        public const uint DEFAULT_RX_ID = 0x321;

        /// <summary>
        /// Sent as the fifth byte of the bit-rate command by SetBaudRate.
        /// </summary>
        public const byte DEFAULT_SAMPLE_POINT = 85;

        #region IPORT
        /// <summary>
        /// Starts at DEFAULT_TX_ID, the identifier the box listens to until it is set.
        /// </summary>
        public uint Tx_ID { get; set; } = DEFAULT_TX_ID;
        /// <summary>
        /// Frames on any other identifier are dropped by InvokeOnData.
        /// </summary>
        public uint Rx_ID { get; set; } = DEFAULT_RX_ID;
        /// <summary>
        /// Copied onto every outgoing frame as IsExtended.
        /// </summary>
        public bool ExtID { get; set; } = false;

        private KvaserCanInterface port;

        public event EventHandler TransmittingFailed;

        /// <summary>
        /// This is a settable delegate property, not an event, so assigning to it replaces any
        /// existing handler.
        /// </summary>
        public EventHandler<DataEventArgs> DataReceived { get; set; }

        public string PortName
        {
            get { return port.Name; }
        }

        public bool IsConnected
        {
            get
            {
                return port.IsConnected && port.IsOpen;
            }
        }
        #endregion
        public CAN(KvaserCanInterface kvaserInterface)
        {
            port = kvaserInterface;
            // The handler stays attached after Disconnect.
            port.FrameReceived += InvokeOnData;
        }

        private void InvokeOnData(FrameBase frame)
        {
            // The identifier filter runs before the cast, so only frames on Rx_ID are read as
            // CanFrame.
            if (frame.Identifier != Rx_ID)
                return;

            var canframe = frame as CanFrame;

            byte[] data = new byte[0];

            // Byte 0 is the command id, and a one-byte frame yields an empty payload. Example:
            // data 05 0A 0B gives cmd 5 and payload 0A 0B.
            byte cmd = canframe.Data[0];

            if (canframe.Data.Length > 1)
            {
                data = canframe.Data.SubArray(1, canframe.Data.Length - 1);
            }

            // The request is marked answered by removing its timer before subscribers see the
            // reply.
            RemoveTimer(cmd);
            DataReceived?.Invoke(this, new DataEventArgs(cmd, data, (long)canframe.Timestamp.TotalMilliseconds));
        }

        public void Connect(BaudRate baudRate)
        {
            // The configuration is set before Open. A failed Open or Connect returns without
            // raising the IsConnected change.
            var p = port.Configuration as CanInterfaceConfig;
            p.BaudRate = (int)baudRate;
            p.WriteTimeout = 1000;
            p.TxEcho = false;

            if (port.Open() != InterfaceResult.Success)
                return;

            if (port.Connect() != InterfaceResult.Success)
                return;





            InvokePropertyChanged(nameof(IsConnected));

        }
        public void Disconnect()
        {
            try
            {

                // Pending timers are cleared first. Any exception during teardown is swallowed,
                // and the IsConnected change is still raised in finally.
                ClearTimers();
                // The receive thread is stopped first, so no frame arrives after the port is gone.
                if (port.IsConnected)
                    port.Disconnect();
                if (port.IsOpen)
                {


                    port?.Close();
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                InvokePropertyChanged(nameof(IsConnected));
            }
        }

        public void ReadHW()
        {
            Send(MessageID.ReadHwInfo, new byte[0]);
        }
        public void ReadSN()
        {
            Send(MessageID.ReadSN, new byte[0]);
        }
        public void ReadSW()
        {
            Send(MessageID.ReadSwInfo, new byte[0]);
        }
        public void ReadStatus()
        {
            Send(MessageID.ReadStatus, new byte[0]);
        }
        public void Send(byte id, byte[] data)
        {
            List<byte> frameData = new List<byte>(data);
            // The command id is prepended, so a payload of n bytes becomes a frame of n+1 bytes.
            frameData.Insert(0, id);

            CanFrame frame = new CanFrame((int)Tx_ID, frameData.ToArray(), 0, 0);
            frame.IsExtended = this.ExtID;

            // The timer is added before transmitting, so it exists even when the transmit fails.
            AddTimer(id);
            if (port.TransmitFrame(frame) != InterfaceResult.Success)
                TransmittingFailed?.Invoke(this, EventArgs.Empty);
        }



        public void StartChannel(int id)
        {
            throw new NotSupportedException();
        }
        public override string ToString()
        {
            return PortName;
        }

        public void SetRxID(uint id)
        {
            byte[] idBytes = BitConverter.GetBytes(id);
            Send(MessageID.WriteTxID, idBytes);
        }

        public void SetTxID(uint id)
        {
            byte[] idBytes = BitConverter.GetBytes(id);
            Send(MessageID.WriteRxID, idBytes);

        }

        /// <summary>
        /// false selects channel 1's command and true channel 2's.
        /// </summary>
        public void SetSentTxCanId(bool channel, uint id)
        {
            byte cmd = MessageID.WriteSent1TxCanId;
            if (channel)
                cmd = MessageID.WriteSent2TxCanId;

            // The id is sent as four bytes in BitConverter order; on a little-endian machine 0x321
            // becomes 21 03 00 00.
            byte[] idBytes = BitConverter.GetBytes(id);
            Send(cmd, idBytes);

        }

        public void SetBaudRate(BaudRate baudRate)
        {

            // The payload is five bytes: the BaudRate enum value as a four-byte uint, followed by
            // the sample point.
            byte[] data = new byte[5];

            BitConverter.GetBytes((uint)baudRate).CopyTo(data, 0);
            data[4] = DEFAULT_SAMPLE_POINT;
            Send(MessageID.WriteCanConfig, data);
        }



    }
}
