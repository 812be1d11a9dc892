/*
 * Serial-port implementation of IPort. Nested Frame wraps each outgoing command as STX, length,
 * id, data, checksum and ETX, which is written at once, and Send also starts a response timer. The
 * serial event thread queues incoming bytes. A background parsing thread joins them, cuts out
 * whole frames, stops each one's timer and passes its id and data to DataReceived. Connect must
 * run before sending, and Disconnect ends the parsing thread through its token.
 */
using NLog;
using System;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace SentApi
{
    /// <summary>
    /// Represents hardware connection via RS232
    /// </summary>
    public class RS232 : Port, IPort
    {
        /// <summary>
        /// Position of the length byte in a frame, just after STX.
        /// </summary>
        private const byte LengthByteID = 1;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Parsing restarts this on each chunk to tell how long the link has been quiet.
        /// </summary>
        private Stopwatch sw = new Stopwatch();

        private SerialPort serialPort;
        /// <summary>
        /// Bytes received but not yet parsed; after Connect only the parsing thread uses it.
        /// </summary>
        private byte[] buffer;

        /// <summary>
        /// Carries raw chunks from the serial event thread to the parsing thread in arrival order.
        /// </summary>
        private BlockingCollection<byte[]> receivedData;
        private Thread parsingThread;
        private string portName;

        /// <summary>
        /// A new one is made on each Connect; cancelling it ends that session's parsing loop.
        /// </summary>
        private CancellationTokenSource cts;

        /// <inheritdoc />
        public EventHandler<DataEventArgs> DataReceived { get; set; }

        /// <summary>
        /// Determines whether hardware is connected to PC
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // This shows only that the SerialPort is open, not that the unit answers.
                return serialPort.IsOpen;
            }
        }

        /// <inheritdoc />
        public string PortName
        {
            get
            {
                return portName;
            }
        }

        public event EventHandler TransmittingFailed;

        /// <summary>
        /// Creates new RS232 connection object
        /// </summary>
        public RS232(string portName)
        {
            // The port is only set up here; Connect sets the rate and opens it.
            serialPort = new SerialPort(portName);
            this.portName = portName;
            serialPort.WriteTimeout = 1000;
            receivedData = new BlockingCollection<byte[]>(new ConcurrentQueue<byte[]>());
            InvokePropertyChanged("IsConnected");
        }

        /// <summary>
        /// Connect to hardware
        /// </summary>
        /// <param name="baudRate">Selected BaudRate</param>
        public void Connect(BaudRate baudRate)
        {
            try
            {
                // A new token, buffer and empty queue keep leftovers from an earlier session out
                // of the new parser.
                cts = new CancellationTokenSource();
                buffer = new byte[0];
                receivedData.Clear();

                var displayAttribute = baudRate.GetAttributeOfType<DisplayAttribute>();
                // The Display Name holds the rate, so RS232_115200 gives "115200" and 115200. A
                // CAN member gives text like "500K", which int.Parse rejects, so the catch logs it
                // and the port stays closed.
                serialPort.BaudRate = int.Parse(displayAttribute.Name);
                // This is set before Open because SerialPort does not allow changing
                // ReadBufferSize while open.
                serialPort.ReadBufferSize = 16384;
                serialPort.Open();
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
                // The handler is added on every Connect and removed on Disconnect.
                serialPort.DataReceived += InvokeOnData;
                sw.Start();
                InvokePropertyChanged("IsConnected");
                parsingThread = new Thread(new ThreadStart(() => Parsing()));
                parsingThread.IsBackground = true;
                parsingThread.Start();
                logger.Info($"{serialPort.PortName} Opened(BaudRate:{baudRate})");
            }
            catch (Exception ex)
            {
                // Failures are logged, not thrown, so a caller sees them only through IsConnected.
                logger.Info($"{serialPort.PortName} Failed to open (BaudRate:{baudRate}). {ex.Message}");
            }
        }

        private void Parsing()
        {
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    // Take blocks until a chunk arrives; cancelling throws
                    // OperationCanceledException, which the catch absorbs, and the loop test then
                    // ends the thread.
                    var incoming = receivedData.Take(cts.Token);
                    // Partial data is dropped when more than 500 ms have passed since the last
                    // chunk, so a stale fragment cannot join a new frame.
                    if (sw.ElapsedMilliseconds > 500)
                    {
                        buffer = new byte[0];
                    }
                    sw.Restart();
                    buffer = buffer.Concat(incoming).ToArray();
                    // Frames are cut while at least four bytes remain; a false result means no STX
                    // or an incomplete frame, so the rest waits for more data.
                    while (buffer.Length >= 4)
                    {
                        bool frameFound = FindFrame(buffer, out byte[] newbuffer);
                        if (!frameFound)
                        {
                            buffer = newbuffer;
                            break;
                        }
                        buffer = newbuffer;
                    }
                }
                catch
                {
                    //canceled
                }
            }
        }

        private void InvokeOnData(object sender, SerialDataReceivedEventArgs e)
        {
            // This runs on a SerialPort worker thread and only queues what is waiting, leaving all
            // parsing to the parsing thread.
            if (!serialPort.IsOpen) return;

            int bytes = serialPort.BytesToRead;
            if (bytes < 1)
                return;
            var incoming = new byte[bytes];
            serialPort.Read(incoming, 0, bytes);
            receivedData.Add(incoming);
        }

        private bool FindFrame(byte[] data, out byte[] newbuffer)
        {
            int offset = 0;
            bool foundStart = false;
            int messageEnd = 0;
            try
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] == Frame.STX)
                    {
                        offset = i;
                        foundStart = true;
                        break;
                    }
                }
                if (!foundStart)
                {
                    // With no STX anywhere, every byte is discarded.
                    newbuffer = new byte[0];
                    return false;
                }
                // The length byte counts id plus data, so a frame spans len + 4 bytes with ETX at
                // offset + len + 3. For 55 STX 01 5A 5B ETX, offset is 1, len 1 and messageEnd 5.
                byte len = data[offset + LengthByteID];
                messageEnd = offset + len + 3;
                // The ETX index must lie inside data; if not, the partial frame is kept from its
                // STX for the next chunk.
                if (messageEnd < data.Length)
                {
                    var rxframe = new Frame(data.SubArray(offset, len + 4));
                    ResolveFrame(rxframe);
                    newbuffer = data.SubArray(messageEnd + 1, data.Length - messageEnd - 1);
                    return true;
                }
                else
                {
                    newbuffer = data.SubArray(offset, data.Length - offset);
                    return false;
                }
            }
            catch (Exception)
            {
                // Only the failed frame is dropped, up to its ETX once its length is read, else
                // its STX; the frames after it are parsed on.
                int skip = messageEnd > offset ? messageEnd + 1 : offset + 1;
                newbuffer = data.SubArray(skip, data.Length - skip);
                return true;
            }
        }

        private void ResolveFrame(Frame frame)
        {
            // The reply's id removes the oldest timer for that id, so it counts as the answer to
            // the earliest pending request. DataReceived then runs on the parsing thread.
            RemoveTimer(frame.ID);
            DataReceived?.Invoke(this, new DataEventArgs(frame.ID, frame.Data, null));
        }

        public void StartChannel(int id)
        {
            throw new NotSupportedException();
        }

        public void Send(byte id, byte[] data)
        {
            // The write may throw TimeoutException after the 1 s WriteTimeout; the timer starts
            // only after a write succeeds.
            Frame txframe = new Frame(id, data);
            byte[] frameBytes = txframe.GetBytes();
            serialPort.Write(frameBytes, 0, frameBytes.Length);
            AddTimer(id);
        }

        /// <summary>
        /// Disconnects from hardware
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    serialPort.DiscardInBuffer();
                    serialPort.DiscardOutBuffer();
                }
                // The handler is unhooked before the queue is cleared, so no chunk arrives after
                // it; cancelling then ends the parsing thread's wait.
                serialPort.DataReceived -= InvokeOnData;
                receivedData.Clear();
                serialPort.Close();
                ClearTimers();
                logger.Info($"{serialPort.PortName} Closed");
                cts.Cancel();
                sw.Stop();
                InvokePropertyChanged("IsConnected");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Read unit serial number
        /// </summary>
        public void ReadSN()
        {
            // Unlike Send, these queries start no response timer, so a missing reply raises no
            // ResponseTimeout.
            Frame txframe = new Frame((byte)MessageIDs.Read_SN_Info, new byte[0]);
            byte[] frameBytes = txframe.GetBytes();
            serialPort.Write(frameBytes, 0, frameBytes.Length);
        }

        /// <summary>
        /// Read unit hardware number
        /// </summary>
        public void ReadHW()
        {
            Frame txframe = new Frame((byte)MessageIDs.Read_HW_Info, new byte[0]);
            byte[] frameBytes = txframe.GetBytes();
            serialPort.Write(frameBytes, 0, frameBytes.Length);
        }
        /// <summary>
        /// Read unit software version
        /// </summary>
        public void ReadSW()
        {
            Frame txframe = new Frame((byte)MessageIDs.Read_SW_Info, new byte[0]);
            byte[] frameBytes = txframe.GetBytes();
            serialPort.Write(frameBytes, 0, frameBytes.Length);
        }

        /// <summary>
        /// Read bootloader and firmware status
        /// </summary>
        public void ReadStatus()
        {
            Frame txframe = new Frame((byte)MessageIDs.Read_Status, new byte[0]);
            byte[] frameBytes = txframe.GetBytes();
            serialPort.Write(frameBytes, 0, frameBytes.Length);
        }

        /// <summary>
        /// Port lists show each connection by its port name.
        /// </summary>
        public override string ToString()
        {
            return PortName;
        }

        public void SetIDs(uint rx, uint tx)
        {
            throw new NotSupportedException();
        }

        public void SetBaudRate(BaudRate baudRate)
        {
            // The BaudRate's numeric value goes as one byte, so RS232_921600 sends 0x04; the PC
            // port's own rate is not changed here.
            this.Send(MessageID.WriteSerialLineBaudrate, baudRate);
        }

        /// <summary>
        /// One serial frame: STX, length, id, data, checksum, ETX. Length is the data count plus
        /// one for the id.
        /// </summary>
        public class Frame
        {
            /// <summary>
            /// Frame Start byte is always 0x02
            /// </summary>
            public const byte STX = 0x02;

            /// <summary>
            /// Frame End byte is always 0x03
            /// </summary>
            public const byte ETX = 0x03;

            /// <summary>
            /// Gets data length
            /// </summary>
            public byte Length { get { return (byte)(Data.Length + 1); } }
            public byte ID { get; set; }
            public byte[] Data { get; set; }


            /// <summary>
            /// The sum wraps to a byte. For id 0x5A and data {0xF0, 0x20}: 0x5A + 3 + 0xF0 + 0x20 =
            /// 0x16D, giving 0x6D.
            /// </summary>
            public byte CheckSum { get { return (byte)(ID + Length + Data.Sum(x => x)); } }

            /// <summary>
            /// Parses from STX onward; a checksum that does not match throws, and ETX is not
            /// checked.
            /// </summary>
            public Frame(byte[] data)
            {
                // The first byte is taken as STX without a check; a length byte of 0 makes new
                // byte[-1] throw OverflowException, which FindFrame catches.
                int offset = 0;
                offset++;
                byte frlen = data[offset++];
                ID = data[offset++];
                Data = new byte[frlen - 1];
                for (int i = 0; i < frlen - 1; i++)
                {
                    Data[i] = data[offset++];
                }
                if (data[offset] != CheckSum)
                    throw new FormatException($"Checksum {data[offset]} does not match {CheckSum}.");
            }

            public Frame(byte id, byte[] data)
            {
                this.ID = id;
                this.Data = data;
            }

            public byte[] GetBytes()
            {
                int position = 0;
                // Five framing bytes (STX, length, id, checksum, ETX) plus the data; id 0x5A with
                // no data gives 02 01 5A 5B 03.
                byte[] b = new byte[Data.Length + 5];
                b[position++] = STX;
                b[position++] = Length;
                b[position++] = ID;
                foreach (byte d in Data)
                {
                    b[position++] = d;
                }
                b[position++] = CheckSum;
                b[position++] = ETX;
                return b;
            }

            public override string ToString()
            {
                return $"LEN: {{{Length}}}, ID:{{{ID}}}, DATA: {{{string.Join(",", Data)}}}, CHKSUM: {{{CheckSum}}}";
            }
        }
    }
}
