/*
 * Holds one SENT frame, either fast-channel or slow-channel. A fast frame is a status nibble plus
 * up to 15 data nibbles, one nibble per byte. A slow frame is a serial message of id plus two data
 * bytes. ParseFrame and ParseSlowFrame build instances from report payloads, and GetFastFrameBytes
 * and GetSlowFrameBytes turn them back into payload bytes. Frame decides how Data, ID and
 * EnhancedFormat read: for ShortSerial, Data returns only its first byte, so set Frame before
 * reading them.
 */
using System;

namespace SentApi
{
    /// <summary>
    /// SENT raw message container for received/sent data
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Separated for data bytes in message string
        /// </summary>
        private const char DataSeparator = ' ';

        /// <summary>
        /// Masks for the low and high nibble of a byte; the fast-frame header and CRC byte each
        /// pack two 4-bit values this way.
        /// </summary>
        public const byte FirstNibble = 0x0F;
        public const byte SecondNibble = 0xF0;

        /// <summary>
        /// Time since the start of stream.
        /// </summary>
        public TimeSpan TimeSpan { get; set; }

        /// <summary>
        /// Message flags
        /// </summary>
        public Direction Direction { get; set; }

        /// <summary>
        /// SENT channel ID the message belongs to. 0 - channel undefined
        /// </summary>
        public int Channel { get; set; }

        public SlowChannelMode Frame { get; set; }
        public int Status { get; set; }

        /// <summary>
        /// Both getter and setter keep only the low four bits, so setting 0x2B stores 0x0B.
        /// </summary>
        public byte StatusNibble
        {
            get { return (byte)(Status & FirstNibble); }
            set { Status = value & FirstNibble; }
        }

        /// <summary>
        /// Message data
        /// </summary>
        public byte[] Data => (Frame == SlowChannelMode.ShortSerial) ? data.SubArray(0, 1) :data;

        /// <summary>
        /// CRC-4 received for this message
        /// </summary>
        public byte CrcReceived { get; private set; }

        /// <summary>
        /// Calculated CRC-4 for this message to compare with <see cref="CrcReceived"/>
        /// </summary>
        public byte CrcCalculated { get; private set; }

        /// <summary>
        /// EnhancedFormat reads false unless Frame is EnhancedSerial, and ID reads null when Frame
        /// is FastOnly, yet both setters always store the value.
        /// </summary>
        public bool EnhancedFormat { get => (Frame == SlowChannelMode.EnhancedSerial) ? enhancedFormat : false; set => enhancedFormat = value; }
        public byte? ID { get => (Frame == SlowChannelMode.FastOnly) ? (byte?)null : id;  set => id = value; }


        private byte[] data = Array.Empty<byte>();
        private bool enhancedFormat;
        private byte? id;

        public Message()
        {
        }

        /// <summary>
        /// The caller's array itself is stored, so later changes to it show through Data; GetData
        /// returns this raw array whatever Frame is.
        /// </summary>
        public void SetData(byte[] data)
        {
            this.data = data;
        }

        public byte[] GetData()
        {
            return data;
        }

        public static Message ParseFrame(byte[] data, Direction direction, int channel, bool swapDataNibbles, long timeSpan = 0)
        {
            // The high nibble of the first byte is the number of data nibbles (0-15) and its low
            // nibble is the status.
            var packedDataLength = (data[0] & SecondNibble) >> 4;
            // The last byte holds the received CRC in its low nibble and the calculated CRC in its
            // high nibble.
            var crc = data[data.Length - 1];
            var msg = new Message
            {
                Direction = direction,
                Channel = channel,
                Frame = SlowChannelMode.FastOnly,
                Status = data[0] & FirstNibble,
                TimeSpan = TimeSpan.FromMilliseconds(timeSpan),
                data = new byte[packedDataLength],
                CrcReceived = (byte)(crc & FirstNibble),
                CrcCalculated = (byte)((crc & SecondNibble) >> 4),
            };

            // Nibbles arrive two per byte after the header, so the byte count rounds up: 5 nibbles
            // take 3 bytes.
            int dataLength = (int)Math.Ceiling((float)packedDataLength / 2);
            int bufferIndex = 0;
            for (int i = 1; i < 1 + dataLength; i++)
            {
                // Without swapping, the low nibble comes first. With header 0x35 and bytes 0x21,
                // 0x43 there are 3 nibbles and status 5, giving data {1,2,3}; with swapping they
                // give {2,1,4}.
                msg.data[bufferIndex++] = (swapDataNibbles) ? (byte)((data[i] & SecondNibble) >> 4) : (byte)(data[i] & FirstNibble);
                // For an odd count this stops before the unused half of the last byte.
                if (bufferIndex >= packedDataLength)
                    break;
                msg.data[bufferIndex++] = (swapDataNibbles) ? (byte)(data[i] & FirstNibble) : (byte)((data[i] & SecondNibble) >> 4);
            }

            return msg;
        }

        public static Message ParseSlowFrame(byte[] data, Direction direction, int channel, long timeSpan = 0)
        {
            // A slow payload is id, two data bytes, a flags/CRC byte and a calculated-CRC byte;
            // anything shorter throws FormatException.
            if (data.Length < 5) throw new FormatException();

            var msg = new Message
            {
                Direction = direction,
                Channel = channel,
                TimeSpan = TimeSpan.FromMilliseconds(timeSpan),
                data = new byte[2]
            };

            var i = 0;
            // Backing fields are written directly, so the id is kept even though Frame is still
            // FastOnly at this point.
            msg.id = data[i++];
            msg.data[0] = data[i++];
            msg.data[1] = data[i++];
            // In byte 3, bits 0-5 are the received 6-bit CRC, bit 6 picks Enhanced over Short
            // serial, and bit 7 is the enhanced format flag; 0xC5 gives CRC 5, EnhancedSerial,
            // format set.
            msg.CrcReceived = (byte)(data[i] & 0x3F);
            msg.Frame = ((data[i] & 0x40) != 0) ? SlowChannelMode.EnhancedSerial : SlowChannelMode.ShortSerial;
            msg.enhancedFormat = ((data[i++] & 0x80) != 0);
            msg.CrcCalculated = (byte)(data[i] & 0x3F);

            return msg;
        }

        public byte[] GetSlowFrameBytes()
        {
            // The bytes mirror ParseSlowFrame's layout; id.Value throws InvalidOperationException
            // when no id was ever set.
            var b = new byte[5];
            b[0] = id.Value;
            b[1] = data[0];
            b[2] = data[1];
            b[3] = CrcReceived;
            // Bits 6 and 7 are ORed over CrcReceived, which ParseSlowFrame has already masked to
            // six bits.
            b[3] |= (byte)((Frame == SlowChannelMode.EnhancedSerial) ? 0x40 : 0);
            b[3] |= (byte)((enhancedFormat) ? 0x80 : 0);
            b[4] |= CrcCalculated;

            return b;
        }

        public byte[] GetFastFrameBytes()
        {
            // One header byte, one byte per nibble (not packed two per byte as ParseFrame reads
            // them), and a final byte left at zero. Status 5 with 3 nibbles gives header 0x35.
            byte[] b = new byte[2 + data.Length];
            b[0] = (byte)(StatusNibble | (data.Length << 4));
            for (int i = 0; i < data.Length; i++)
            {
                b[i + 1] = data[i];
            }

            return b;
        }

    }
}
