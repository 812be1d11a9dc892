/*
 * Decodes received frames into one model in two layouts: the constructor unpacks a nibble-packed
 * frame (status, a nibble count, the nibble values and a CRC byte), while ParseSlowFrame and
 * GetSlowFrameBytes read and write a five-byte slow-channel layout. The Frame mode set there
 * decides what Data, EnhancedFormat and ID return, while GetData returns the stored array as is.
 */
using System;

namespace SentApi
{
    public class DataModel
    {
        private const char DataSeparator = ' ';
        private const byte FirstNibble  = 0x0F;
        private const byte SecondNibble = 0xF0;

        private bool enhancedFormat = false;
        private byte? id = null;
        private byte[] data = Array.Empty<byte>();
        public TimeSpan TimeSpan { get; set; }
        public Direction Direction { get; set; }
        public int Channel { get; set; }
        public SlowChannelMode Frame { get; set; }
        public int Status { get; set; }
        public byte[] Data { 
            get => Frame == SlowChannelMode.ShortSerial ? data.SubArray(0,1):data;
        }
        public byte CrcReceived { get; set; }
        public byte CrcCalculated { get; set; }
        public bool EnhancedFormat { 
            get => Frame == SlowChannelMode.EnhancedSerial ? enhancedFormat : false;
            set => enhancedFormat = value;
        }
        public byte? ID { 
            get => Frame != default(SlowChannelMode) ? id : null;
            set => id = value;
        }

        public DataModel(byte[] data, Direction direction, int channel, long timeSpan) {
            Direction = direction;
            Channel = channel;
            
            Status = data[0] & FirstNibble;
            
            // The high nibble of the first byte gives how many nibbles follow, from 0 to 15.
            byte size = (byte)((data[0] & SecondNibble) >> 4);
            TimeSpan = TimeSpan.FromMilliseconds(timeSpan);
            this.data = new byte[size];

            
            // Each pass fills two entries, low nibble first, so with size 3 the bytes 0x21 0x03
            // give 1, 2, 3; the break stops an odd count after one nibble of the last byte.
            for (int j = 0, i = 1; j < size; j++)
            {
                this.data[j++] = (byte)(data[i] & FirstNibble);
                if (j >= size) { 
                    break; 
                }
                this.data[j] = (byte)((data[i++] & SecondNibble)>>4);
            }

            // The last byte holds the received CRC in its low nibble and the calculated one in its
            // high nibble.
            CrcReceived = (byte)(data[data.Length - 1] & FirstNibble);
            CrcCalculated = (byte)((data[data.Length - 1] & SecondNibble)>>4);
        }

        public DataModel() {}

        public void SetData(byte[] data) { 
            this.data = data;
        }

        public byte[] GetData() {
            return data;
        }

        public static DataModel ParseSlowFrame(byte[] data) {
            if (data.Length < 5)
                throw new FormatException();

            DataModel model = new DataModel();
            model.data = new byte[2];
            
            int i = 0;
            model.id = data[i++];
            model.data[0] = data[i++];
            model.data[1] = data[i++];
            
            // Byte 3 packs the received CRC in bits 0 to 5, the enhanced-serial flag in bit 6 and
            // the format flag in bit 7.
            model.CrcReceived = (byte)(data[i] & 0x3F);
            model.Frame = (data[i] & (1 << 6)) != 0 ? SlowChannelMode.EnhancedSerial: SlowChannelMode.ShortSerial;
            model.enhancedFormat = (data[i++] & (1 << 7)) != 0;

            model.CrcCalculated = (byte)(data[i] & 0x3F);

            return model;
        }

        public byte[] GetSlowFrameBytes() { 
            byte[] data = new byte[5];

            // ID must be set, because casting a null byte? throws InvalidOperationException.
            data[0] = (byte)id;
            data[1] = this.data[0];
            data[2] = this.data[1];
            data[3] = CrcReceived; 
            data[3] |= (byte)(Frame == SlowChannelMode.EnhancedSerial ? 0x40 : 0x0); 
            data[3] |= (byte)(enhancedFormat ? 0x80 : 0x00);
            // The new array starts zeroed, so this OR only stores CrcCalculated.
            data[4] |= CrcCalculated;
            return data;
        }    
    }
}
