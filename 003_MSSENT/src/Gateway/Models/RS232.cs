/*
 * Implements a serial-port IPort that exchanges frames laid out as STX, length, ID, data,
 * checksum, ETX. The SerialPort event reads incoming bytes and queues them in a
 * BlockingCollection. A background thread appends them to a reassembly buffer and cuts out whole
 * frames, raising DataReceived for each. Send writes a frame and registers a timer under its ID; a
 * received frame with that ID removes it. Connect starts all of this, and Disconnect closes the
 * port, stops the thread and clears the queue and timers.
 */
using MS.SENT.Gateway.Collections;
using MS.SENT.Gateway.MVVM;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;

namespace MS.SENT.Gateway.Models
{
	public class RS232 : Port, IPort
	{
		public class Frame
		{
			public const byte STX = 0x02;
			public const byte ETX = 0x03;

			public byte Length
			{
				// Length counts the ID byte plus the data bytes, so two data bytes give a Length
				// of 3.
				get { return (byte) (Data.Length + 1); }
			}

			private byte _ID;
			public byte ID
			{
				get { return _ID; }
				set { _ID = value; }
			}

			private byte[] _Data;
			public byte[] Data
			{
				get { return _Data; }
				set { _Data = value; }
			}

			public byte CheckSum
			{
				get
				{
					// The sum is truncated to a byte, so it wraps modulo 256. For example, ID 5
					// with data {1, 2} gives 5 + 3 + 3 = 11.
					return (byte) (ID + Length + Data.Sum(b => b));
				}
			}

			/// <summary>
			/// Expects the buffer to start at STX. A checksum that does not match throws, so a
			/// corrupt frame is not accepted.
			/// </summary>
			public Frame(byte[] data)
			{
				var i = 0;
				var stx = data[i++];
				var len = data[i++];
				ID = data[i++];
				// len includes the ID byte, so len 3 reads two data bytes. A len of 0 gives a
				// negative array size and throws, as does a buffer too short for len.
				Data = new byte[len - 1];
				for (var j = 0; j < len - 1; j++)
				{
					Data[j] = data[i++];
				}
				var sum = data[i];
				var chsm = CheckSum;
				if (sum != chsm)
					throw new FormatException($"Checksum {sum} does not match {chsm}.");
			}

			public Frame(byte id, byte[] data)
			{
				ID = id;
				Data = data;
			}

			public byte[] GetBytes()
			{
				var i = 0;
				// The frame needs five bytes besides the data (STX, length, ID, checksum, ETX), so
				// two data bytes make seven bytes.
				var b = new byte[Data.Length + 5];
				b[i++] = STX;
				b[i++] = Length;
				b[i++] = ID;
				foreach (var d in Data)
				{
					b[i++] = d;
				}
				b[i++] = CheckSum;
				b[i++] = ETX;

				return b;
			}

			public override string ToString()
			{
				return $"[{Length}], [{ID}], [{string.Join(", ", Data)}] chksm: {CheckSum}";
			}
		}

		private readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
		private Stopwatch _sw = new Stopwatch();
		private SerialPort _serial;
		private byte[] _DataBuffer;

		private BlockingCollection<byte[]> _SentData;
		private Thread _DataSenderThread;

		public EventHandler<DataEventArgs> DataReceived { get; set; }

		public bool IsConnected => _serial.IsOpen;
		public event EventHandler TransmittingFailed;

		public string PortName => _PortName;
		private string _PortName;

		public RS232(string portName)
		{
			_serial = new SerialPort(portName);
			_PortName = portName;
			_serial.WriteTimeout = 1000;
			// This queue hands chunks from the serial event thread, which adds them, to the sender
			// thread, which takes them.
			_SentData = new BlockingCollection<byte[]>(new ConcurrentQueue<byte[]>());
			InvokePropertyChanged("IsConnected");
		}

		public void Connect(BaudRate baudRate)
		{
			try
			{
				_DataBuffer = new byte[0];
				_SentData.Clear();

				_serial.BaudRate = (int) baudRate;
				_serial.ReadBufferSize = 16 * 1024;

				_serial.Open();
				// Discarding right after Open drops any bytes buffered before the handler is
				// attached.
				_serial.DiscardInBuffer();
				_serial.DiscardOutBuffer();
				_serial.DataReceived += _serial_DataReceived;
				_sw.Start();
				InvokePropertyChanged("IsConnected");

				_DataSenderThread = new Thread(_DataSender) { IsBackground = true };
				_DataSenderThread.Start();

				_logger.Info($"RS232.Connect() Port: {_serial.PortName}, Baudrate: {baudRate}");
			}
			catch (Exception ex)
			{
				// Failures are logged and not rethrown. IsConnected reads the port's open state,
				// so it stays false after a failed open.
				_logger.Info($"RS232.Connect() - ERROR for Port: {_serial.PortName}, Baudrate: {baudRate}, Error: {ex.Message}");
			}
		}

		private void _DataSender()
		{
			while (true)
			{
				try
				{
					// Take blocks until the serial handler queues a chunk. The empty catch keeps
					// one bad chunk from ending the thread.
					var buffer = _SentData.Take();

					// More than 500 ms since the last chunk drops any partial frame, so stale
					// bytes cannot join a new frame.
					if (_sw.ElapsedMilliseconds > 500)
					{
						_DataBuffer = new byte[0];
					}
					_sw.Restart();

					_DataBuffer = _DataBuffer.Concat(buffer).ToArray();

					// A true result means a frame was consumed or bad bytes were skipped, so
					// parsing goes on with the rest. A false result means only a partial frame or
					// nothing is left.
					while (_DataBuffer.Length >= 4)
					{
						if (!_ParseBuffer(_DataBuffer, out byte[] newData))
						{
							_DataBuffer = newData;
							break;
						}

						_DataBuffer = newData;
					}
				}
				catch { }
			}
		}

		private void _serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			if (!_serial.IsOpen)
				return;

			// This reads only what is already buffered, which may be part of a frame or several
			// frames; reassembly happens on the sender thread.
			var l = _serial.BytesToRead;

			if (l < 1)
				return;

			var buffer = new byte[l];
			_serial.Read(buffer, 0, l);

			_SentData.Add(buffer);
		}

		private bool _ParseBuffer(byte[] data, out byte[] buffer)
		{
			int startIndex = 0, endIndex = 0;
			bool found = false;
			var totalLength = 0;

			try
			{
				// Bytes before the first STX are dropped by the slices below.
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i] == Frame.STX)
					{
						startIndex = i;
						found = true;
						break;
					}
				}

				if (!found)
				{
					buffer = new byte[0];
					return found;
				}

				// totalLength is the index of ETX, since a frame spans len + 4 bytes from STX.
				// With startIndex 0 and len 3, ETX is at 6, so at least seven bytes must be
				// present.
				var len = data[startIndex + 1];

				totalLength = startIndex + len + 3;

				if (totalLength < data.Length)
				{
					var frame = new Frame(data.SubArray(startIndex, len + 4));
					_InvokeDataReceived(frame);

					// The bytes after ETX are kept for the next pass.
					buffer = data.SubArray(totalLength + 1, data.Length - totalLength - 1);
					return true;
				}
				else
				{
					// An incomplete frame is kept from its STX, and false stops the loop until
					// more data arrives.
					buffer = data.SubArray(startIndex, data.Length - startIndex);
					return false;
				}
			}
			catch (Exception ex)
			{
				// Only the failed frame is dropped, up to its ETX once its length is read, else
				// its STX; the frames after it are parsed on.
				int skip = totalLength > startIndex ? totalLength + 1 : startIndex + 1;
				buffer = data.SubArray(skip, data.Length - skip);
				return true;
			}
		}

		private void _InvokeDataReceived(Frame frame)
		{
			// This clears the timer that Send registered under this ID.
			RemoveTimer(frame.ID);
			DataReceived?.Invoke(this, new DataEventArgs(frame.ID, frame.Data));
		}

		public void StartChannel(int id) { }

		public void Send(byte id, byte[] data)
		{
			var frame = new Frame(id, data);
			var buffer = frame.GetBytes();
			// The write is synchronous. With WriteTimeout at 1000 ms, a blocked write throws
			// before AddTimer runs.
			_serial.Write(buffer, 0, buffer.Length);

			AddTimer(id);
		}

		public void Disconnect()
		{
			// The discards need an open port, so they are skipped when the port is already closed.
			if (_serial.IsOpen)
			{
				_serial.DiscardInBuffer();
				_serial.DiscardOutBuffer();
			}

			_serial.DataReceived -= _serial_DataReceived;
			_SentData.Clear();
			_serial.Close();
			ClearTimers();
			_logger.Info(_serial.PortName + ": Port Closed");
			_DataSenderThread?.Abort();
			_sw.Stop();
			InvokePropertyChanged("IsConnected");
		}

		#region CMDs
		/// <summary>
		/// These command methods send an empty-data frame with a fixed ID and, unlike Send,
		/// register no timer.
		/// </summary>
		public void ReadSN()
		{
			var frame = new Frame(90, new byte[0]);
			var buffer = frame.GetBytes();
			_serial.Write(buffer, 0, buffer.Length);
		}

		public void ReadHW()
		{
			var frame = new Frame(91, new byte[0]);
			var buffer = frame.GetBytes();
			_serial.Write(buffer, 0, buffer.Length);
		}

		public void ReadSW()
		{
			var frame = new Frame(92, new byte[0]);
			var buffer = frame.GetBytes();
			_serial.Write(buffer, 0, buffer.Length);
		}

		public void ReadStatus()
		{
			var frame = new Frame(0x5d, new byte[0]);
			var buffer = frame.GetBytes();
			_serial.Write(buffer, 0, buffer.Length);
		}
		#endregion CMDs

		public override string ToString()
		{
			return PortName;
		}

		public void SetIDs(uint rx, uint tx) { }
	}
}

namespace MS.SENT.Gateway.Collections
{
	/// <summary>
	/// Clear drains a BlockingCollection by taking items until Count is zero; a null collection is
	/// ignored.
	/// </summary>
	static class BlockingCollectionExtensions
	{
		public static void Clear<T>(this BlockingCollection<T> self)
		{
			if (self == null) return;
			while (self.Count > 0) self.TryTake(out T ignored);
		}
	}
}
