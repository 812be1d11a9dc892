/*
 * Holds one SENT frame with its time, direction, channel, status, data and both received and
 * calculated CRCs. The byte-array constructor unpacks a fast-channel nibble frame, and
 * ParseSlowFrame and GetSlowFrameBytes read and write a five-byte slow frame. Frame then decides
 * what Data, ID and EnhancedFormat return.
 */
using System;

namespace MS.SENT.Gateway.Models
{
	public class DataModel
	{
		#region Properties

		public TimeSpan TimeSpan { get; set; }

		public Direction Direction { get; set; }

		public int Channel { get; set; }

		public SlowChannelMode Frame { get; set; }

		public byte Status { get; set; }

		public byte[] Data
		{
			get
			{
				// A short serial frame carries one data byte, so only the first one is returned.
				if (Frame == SlowChannelMode.ShortSerial)
					return this.data.SubArray(0, 1);
				else
					return this.data;
			}
		}

		public byte CrcReceived { get; set; }

		public byte CrcCalculated { get; set; }

		public bool EnhancedFormat
		{
			get
			{
				if (Frame != SlowChannelMode.EnhancedSerial) return false;
				return enhancedFormat;
			}
			set { enhancedFormat = value; }
		}

		public byte? ID
		{
			get
			{
				if (Frame == SlowChannelMode.FastOnly) return null;
				return id;
			}
			set { id = value; }
		}

		private byte[] data;
		private bool enhancedFormat;
		private byte? id;

		#endregion

		#region Creators

		/// <summary>
		/// Byte 0 holds the status in its low nibble and the nibble count n in its high nibble.
		/// After that come two nibbles per byte, low nibble first, and the last byte holds the
		/// received CRC low and the calculated CRC high.
		/// </summary>
		public DataModel(byte[] data, Direction direction, int channel, long timeSpan)
		{
			this.Direction = direction;
			this.Channel = channel;

			this.Status = (byte)(data[0] & 0x0F);
			var n = (byte)((data[0] & 0xF0) >> 4);

			this.TimeSpan = TimeSpan.FromMilliseconds(timeSpan);

			this.data = new byte[n];

			var index = 1;
			// i advances once per nibble, twice per pass, so n = 3 with bytes 0x21, 0x03 yields 1,
			// 2, 3.
			for (var i = 0; i < n; i++)
			{
				this.data[i++] = (byte)(data[index] & 0x0F);
				if (i >= n) break;
				this.data[i] = (byte)((data[index++] & 0xF0) >> 4);
			}

			this.CrcReceived = (byte)(data[data.Length - 1] & 0x0F);
			this.CrcCalculated = (byte)((data[data.Length - 1] & 0xF0) >> 4);
		}

		public DataModel()
		{
		}

		#endregion

		#region IO 

		public void SetData(byte[] data)
		{
			this.data = data;
		}

		public byte[] GetData()
		{
			return this.data;
		}

		public static DataModel ParseSlowFrame(byte[] data)
		{
			// Layout: ID, two data bytes, a flag/CRC byte, then the calculated CRC byte.
			if (data.Length < 5) throw new FormatException();

			var frame = new DataModel {data = new byte[2]};

			var index = 0;

			frame.ID = data[index++];
			frame.data[0] = data[index++];
			frame.data[1] = data[index++];

			// Byte 3 keeps the CRC in bits 0–5; bit 6 marks enhanced serial and bit 7 the enhanced
			// format.
			frame.CrcReceived = (byte)(data[index] & 0x3F);
			frame.Frame = (data[index] & 0x40) != 0 ? SlowChannelMode.EnhancedSerial : SlowChannelMode.ShortSerial;
			frame.enhancedFormat = (data[index++] & 0x80) != 0;

			frame.CrcCalculated = (byte)(data[index] & 0x3F);

			return frame;
		}

		public byte[] GetSlowFrameBytes()
		{
			// id.Value throws if ID was never set.
			var data = new byte[]
			{
				this.id.Value, this.data[0], this.data[1], this.CrcReceived, 0
			};

			data[3] |= (byte)(this.Frame == SlowChannelMode.EnhancedSerial ? 0x40 : 0x00);
			data[3] |= (byte)(this.enhancedFormat ? 0x80 : 0x00);

			data[4] |= this.CrcCalculated;

			return data;
		}
		#endregion
	}
}
