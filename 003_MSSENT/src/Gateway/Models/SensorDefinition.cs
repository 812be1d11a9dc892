/*
 * Turns a received message into a scaled sensor reading. The message must match the slow/fast
 * kind, the slow ID if it is slow, and the channel mask; any mismatch returns null. The payload is
 * repacked into bytes, Length bits are read from StartBit lowest bit first, and the raw value
 * becomes value * Multiplier + Offset.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace MS.SENT.Gateway.Models
{
    public class SensorDefinition
    {
        public string Name { get; set; }
        public bool SlowChannel { get; set; }
        public int SlowId { get; set; }
        public SensorChannel Channel { get; set; } = SensorChannel.Any;
        public int StartBit { get; set; }
        public int Length { get; set; } = 1;
        public Encoding Encoding { get; set; }
        public double Multiplier { get; set; } = 1;
        public double Offset { get; set; }
        public string Unit { get; set; }

        public SensorMessage ConvertToSensorMessage(SentApi.Message message)
        {
            // Any frame mode other than FastOnly counts as slow.
            bool isSlow = (message.Frame != SentApi.SlowChannelMode.FastOnly);

            if (isSlow != SlowChannel || (isSlow && (message.ID.Value != SlowId)))
                return null;

            // Channel is used as a bit mask, so the message's channel number must share at least
            // one bit with it.
            if (((int)Channel & message.Channel) == 0)
                return null;

            int lastBit = StartBit + Length - 1;

            byte[] data;
            if (isSlow)
            {
                if (Encoding == Encoding.Motorola)
                {
                    // Reverses the byte order and swaps the nibbles in each byte; for example,
                    // 0x12,0x34 becomes 0x43,0x21.
                    data = message.Data.Reverse().Select(x => (byte)((x & 0x0F) << 4 | (x & 0xF0) >> 4)).ToArray();
                }
                else
                {
                    data = message.Data;
                }
            }
            else
            {
                var nibbles = (Encoding != Encoding.Motorola) ? message.Data : message.Data.Reverse();
                // Fast data holds one nibble per byte. Pairs are packed first nibble low, for example
                // nibbles 3,A become byte 0xA3. An odd count pads the last high nibble with 0.
                var dataLow = nibbles.Where((x, i) => i % 2 != 0);
                if (nibbles.Count() % 2 != 0) dataLow = dataLow.Append((byte)0);
                var dataHigh = nibbles.Where((x, i) => i % 2 == 0);
                // Zip stops at the shorter sequence, so the padding keeps the last nibble; for
                // example, nibbles 1,2,3 give 0x21,0x03.
                data = dataLow.Zip(dataHigh, (x, y) => (byte)(x << 4 | y)).ToArray();
            }

           
            // BitArray numbers the bits byte by byte with the least significant bit first, so bit
            // n is bit n%8 of byte n/8.
            var bits = new BitArray(data);

            // For example, two bytes give 16 bits, so StartBit 10 with Length 8 reaches bit 17 and
            // returns null.
            if (lastBit >= bits.Length || StartBit < 0)
                return null;

            var value = BitArrayToUInt64(bits);

            // For example, a raw value of 100 with a Multiplier of 0.5 and an Offset of -10 gives
            // 40.
            var sensorValue = value * Multiplier + Offset;

            return new SensorMessage()
            {
                Slow = SlowChannel,
                Time = message.TimeSpan,
                Channel = message.Channel,
                SensorName = Name,
                SensorValue = sensorValue,
                Unit = Unit
            };
        }

        ulong BitArrayToUInt64(BitArray ba)
        {
            ulong result = 0;
            for (int i = 0; i < Length; i++)
            {
                // Bit StartBit+i becomes bit i of the result, so the field is read with its lowest
                // bit first.
                if (ba[i + StartBit])
                    result |= (ulong)1 << i;
            }
            return result;
        }
    }
}
