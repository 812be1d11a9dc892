/*
 * Models one multiplexed message entry as a packed control byte, a one-byte message ID and a
 * 16-bit data word. The control byte keeps a buffer index in bits 0–4, an enable flag in bit 5 and
 * an enhanced-configuration flag in bit 6. GetBytes turns the entry into four bytes, and IsValid
 * checks the ID and data ranges against the channel's slow-channel mode.
 */
using SentApi;
using System;
using System.ComponentModel;
using System.Text;

namespace MS.SENT.Gateway.Models
{
    public class MultiplexMessage : INotifyPropertyChanged
    {
        /// <summary>
        /// Packed control byte that the BufferIndex, Enabled and EnhancedConfig properties read and
        /// write, and that GetBytes emits unchanged as its first byte.
        /// </summary>
        private byte value;
        private byte _messageID;
        private ushort _data;

        public event PropertyChangedEventHandler PropertyChanged;

        public MultiplexMessage(int index) : this()
        {
            BufferIndex = index;
        }

        public MultiplexMessage()
        {
            value = 0x00;
        }

        public int BufferIndex
        {
            // Keeps the low five bits, so the index is 0–31; for example, a control byte of 0x65
            // gives index 5.
            get { return value & 0x1F; }
            set { this.value = (byte)((this.value & 0x1E0) + value); }
        }

        public bool Enabled
        {
            // With a control byte of 0x25 this is true; the 0xDF mask below clears only bit 5.
            get { return (value & 0x20) == 0x20; }
            set
            {
                if (value)
                    this.value |= 0x20;
                else
                    this.value &= 0xDF;
            }
        }

        public bool EnhancedConfig
        {
            get { return ((value >> 6) & 0x01) == 1; }
            set
            {
                if (value)
                    this.value |= 0x40;
                else
                    this.value &= 0xBF;

                // Raised on every set, changed or not; no other property here raises
                // PropertyChanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnhancedConfig"));
            }
        }

        public byte MessageID
        {
            get { return _messageID; }
            set { _messageID = value; }
        }

        public UInt16 Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public byte[] GetBytes()
        {
            var data = BitConverter.GetBytes(Data);
            // Layout: control byte, ID, then Data in BitConverter's machine byte order.
            return new byte[] { value, MessageID, data[0], data[1] };
        }       

        /// <summary>
        /// Enhanced config under EnhancedSerial limits the ID to 4 bits; every other case limits the data
        /// to 12 bits.
        /// </summary>
        public bool IsValid(Channel channel)
        {
            if (EnhancedConfig && channel.SlowChannelMode == SlowChannelMode.EnhancedSerial)
            {
                if (MessageID > 15 || Data > UInt16.MaxValue)
                    return false;
            }
            else
            {
                if (MessageID > 255 || Data > 4095)
                    return false;
            }

            return true;
        }
    }
}
