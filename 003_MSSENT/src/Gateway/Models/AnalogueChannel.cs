/*
 * Models one analogue output channel of the gateway. It packs start bit, bit length, offset,
 * multiplier, bound channel and output limits into little-endian payloads for a port, and unpacks
 * reply payloads back into its properties through their tracked setters. WriteConfig and both
 * Update methods call AcceptChanges once the model matches the device. The channel number given to
 * the constructor picks the command bytes; only 1 and 2 have commands.
 */
namespace MS.SENT.Gateway.Models
{
    using MVVM;
    using System;

    public class AnalogueChannel : ModelBase
    {
        private byte _startBit = 0;
        private byte _bitLength;
        private short _offset;
        private short _multiplier;
        private short _minOut;
        private short _maxOut;

        private BoundChannel _channelID;

        private byte _analogueChannelId;

        /// <summary>
        /// Its setter bypasses OnTrackedPropertyChanged, unlike the other properties.
        /// </summary>
        private bool _showBindingWarning;

        public AnalogueChannel()
        {
            _bitLength = 1;
        }

        public byte StartBit
        {
            get => _startBit;
            set => OnTrackedPropertyChanged(ref _startBit, value);
        }

        public byte BitLength
        {
            get => _bitLength;
            set => OnTrackedPropertyChanged(ref _bitLength, value);
        }

        public short Offset
        {
            get => _offset;
            set => OnTrackedPropertyChanged(ref _offset, value);
        }

        public short Multiplier
        {
            get => _multiplier;
            set => OnTrackedPropertyChanged(ref _multiplier, value);
        }

        public short MinOut
        {
            get => _minOut;
            set => OnTrackedPropertyChanged(ref _minOut, value);
        }

        public short MaxOut
        {
            get => _maxOut;
            set => OnTrackedPropertyChanged(ref _maxOut, value);
        }

        public BoundChannel ChannelID
        {
            get => _channelID;
            set => OnTrackedPropertyChanged(ref _channelID, value);
        }

        public bool ShowBindingWarning
        {
            get => _showBindingWarning;
            set => _showBindingWarning = value;
        }


        /// <summary>
        /// Sets only the channel number; this overload leaves _bitLength at 0.
        /// </summary>
        public AnalogueChannel(byte analogueChannelId)
        {
            _analogueChannelId = analogueChannelId;
        }

        public void SendReadRequest(IPort port)
        {
            // Any channel number other than 1 or 2 sends nothing, and a null port also sends
            // nothing.
            switch (_analogueChannelId)
            {
                case 1:
                    port?.Send(0x48);
                    port?.Send(0x46);
                    break;
                case 2:
                    port?.Send(0x4C);
                    port?.Send(0x4a);
                    break;
            }
        }

        public void WriteConfig(IPort port)
        {
            switch (_analogueChannelId)
            {
                case 1:
                    port?.Send(0x47, GetDacConfigBytes());
                    port?.Send(0x49, GetDacLimitsBytes());
                    break;
                case 2:
                    port?.Send(0x4b, GetDacConfigBytes());
                    port?.Send(0x4d, GetDacLimitsBytes());
                    break;
            }

            // Runs even when nothing was sent, because of an unknown channel number or a null
            // port.
            AcceptChanges();
        }

        public byte[] GetDacConfigBytes()
        {
            var data = new byte[6];

            // Byte 0 holds the start bit in bits 0–4 and the bound channel in bits 6–7, with bit 5
            // left zero; start bit 3 and channel value 2 give 0x03 | 0x80 = 0x83.
            data[0] |= (byte) ((_startBit & 0x1f));
            data[0] |= (byte) (((byte) _channelID & 3) << 6);

            // Only the low five bits are kept, so lengths above 31 wrap, e.g. 33 becomes 1.
            data[1] |= (byte) ((_bitLength & 0x1f));

            // Offset and multiplier go out low byte first; an offset of -2 (0xFFFE) gives bytes FE
            // FF.
            data[2] |= (byte) ((_offset & 0xff));
            data[3] |= (byte) ((_offset & 0xff00) >> 8);

            data[4] |= (byte) ((_multiplier & 0xff));
            data[5] |= (byte) ((_multiplier & 0xff00) >> 8);
            return data;
        }

        public byte[] GetDacLimitsBytes()
        {
            // Four bytes: MinOut then MaxOut, each low byte first, so MinOut 272 gives 10 01.
            return new[] {(byte) ((_minOut & 0xff)), (byte) ((_minOut & 0xff00) >> 8), (byte) ((_maxOut & 0xff)), (byte) ((_maxOut & 0xff00) >> 8)};
        }

        public void UpdateConfigFromBytes(byte[] bytes)
        {
            if (6 != bytes.Length)
                throw new ArgumentException("DAC config response payload must be 6 bytes");

            StartBit =  (byte) ((bytes[0] & 0x1f));
            ChannelID = (BoundChannel) ((bytes[0] & 0xC0) >> 6);

            BitLength =  (byte) ((bytes[1] & 0x1f));

            Offset = 0x00;
            // The value is rebuilt through its setter: cleared, high byte shifted in, then the low
            // byte ORed in; bytes FE FF give 0xFFFE, read back as -2.
            Offset = (short) (Offset | bytes[3] << 8);
            Offset |= bytes[2];

            Multiplier = 0x00;
            Multiplier = (short) (Multiplier | bytes[5] << 8);
            Multiplier |= bytes[4];

            AcceptChanges();
        }

        public void UpdateLimitsFromBytes(byte[] bytes)
        {
            if (4 != bytes.Length)
                throw new ArgumentException("DAC config response payload must be 4 bytes");

            // MinOut takes the low byte, then the high byte is ORed in; bytes 10 01 give 272.
            MinOut = bytes[0];
            MinOut |= (short) (bytes[1] << 8);

            MaxOut = bytes[2];
            MaxOut |= (short) (bytes[3] << 8);

            AcceptChanges();
        }

        public override string ToString()
        {
            return $"AnalogueChannel : {IsChanged}";
        }
    }
}
