/*
 * Holds the settings of one analogue output channel and converts them to and from the byte
 * payloads sent over an IPort. The id passed to the byte constructor selects the DAC1 or DAC2
 * command set used by ReadConfiguration and WriteConfiguration. Any other id, including the 0 left
 * by the parameterless constructor, makes both methods send nothing. Setters go through
 * OnTrackedPropertyChanged. After a write or a parse, AcceptChanges makes the current values the
 * unchanged baseline. The payloads are a six-byte config block and a four-byte limits block, read
 * back by UpdateConfigFromBytes and UpdateLimitsFromBytes.
 */
using System;

namespace SentApi
{
    public class AnalogueChannel : ModelBase
    {
        private byte _startBit;
        private byte _bitLength;
        private short _offset;
        private short _multiplier;
        private short _minOut;
        private short _maxOut;
        private BoundChannel _channelId;
        /// <summary>
        /// Selects the DAC command set. It is set only by the byte constructor and is not exposed
        /// as a property.
        /// </summary>
        private byte _analogueChannelId;
        private NibbleOrder nibbleOrder;

        public byte StartBit
        {
            get { return _startBit; }
            set { OnTrackedPropertyChanged(ref _startBit, value); }
        }
        public byte BitLength
        {
            get { return _bitLength; }
            set { OnTrackedPropertyChanged(ref _bitLength, value); }
        }
        public short Offset
        {
            get { return _offset; }
            set { OnTrackedPropertyChanged(ref _offset, value); }
        }
        public short Multiplier
        {
            get { return _multiplier; }
            set { OnTrackedPropertyChanged(ref _multiplier, value); }
        }
        public short MinOut
        {
            get { return _minOut; }
            set { OnTrackedPropertyChanged(ref _minOut, value); }
        }
        public short MaxOut
        {
            get { return _maxOut; }
            set { OnTrackedPropertyChanged(ref _maxOut, value); }
        }
        public BoundChannel ChannelID
        {
            get { return _channelId; }
            set { OnTrackedPropertyChanged(ref _channelId, value); }
        }
        public NibbleOrder NibbleOrder
        {
            get { return nibbleOrder; }
            set { OnTrackedPropertyChanged(ref nibbleOrder, value); }
        }

        public bool ShowBindingWarning { get; set; }

        public AnalogueChannel()
        {
            _bitLength = 1;
        }
        public AnalogueChannel(byte analogueChannelId)
        {
            _analogueChannelId = analogueChannelId;
        }

        public void ReadConfiguration(IPort port)
        {
            // Limits are requested before config, each with an empty payload. A null port sends
            // nothing.
            switch (_analogueChannelId)
            {
                case 1:
                    port?.Send(MessageID.DAC1.ReadLimits, new byte[0]);
                    port?.Send(MessageID.DAC1.ReadConfig, new byte[0]);
                    break;
                case 2:
                    port?.Send(MessageID.DAC2.ReadLimits, new byte[0]);
                    port?.Send(MessageID.DAC2.ReadConfig, new byte[0]);
                    break;
            }
        }
        public void WriteConfiguration(IPort port)
        {
            // Config is written before limits. AcceptChanges runs whatever the id, and also for a
            // null port.
            switch (_analogueChannelId)
            {
                case 1:
                    port?.Send(MessageID.DAC1.WriteConfig, GetDacConfigBytes());
                    port?.Send(MessageID.DAC1.WriteLimits, GetDacLimitsBytes());
                    break;
                case 2:
                    port?.Send(MessageID.DAC2.WriteConfig, GetDacConfigBytes());
                    port?.Send(MessageID.DAC2.WriteLimits, GetDacLimitsBytes());
                    break;
            }
            AcceptChanges();
        }

        public byte[] GetDacConfigBytes()
        {
            // Byte 0 packs StartBit in bits 0-4, NibbleOrder in bit 5 and ChannelID in bits 6-7.
            // Byte 1 is BitLength, and bytes 2-5 are Offset and Multiplier, low byte first.
            // Example: StartBit 3, NibbleOrder 1 and ChannelID 2 give 0x03 | 0x20 | 0x80 = 0xA3.
            byte[] data = new byte[6];
            data[0] |= (byte)(StartBit & 0x1F);                      // Bits 0-4
            data[0] |= (byte)(((byte)ChannelID & 0x03) << 6);        // Bits 6-7
            data[0] |= (byte)((byte)NibbleOrder << 5);               // Bit 5
            data[1] = (byte)(BitLength & 0x1F);
            // Negative values keep their two's-complement bytes: Offset -2 (0xFFFE) becomes 0xFE
            // then 0xFF.
            data[2] = (byte)(Offset & 0xFF);
            data[3] = (byte)((Offset >> 8) & 0xFF);
            data[4] = (byte)(Multiplier & 0xFF);
            data[5] = (byte)((Multiplier >> 8) & 0xFF);
            return data;
        }

        public byte[] GetDacLimitsBytes()
        {
            byte[] data = new byte[4];
            // MinOut and MaxOut are each sent as two bytes, low byte first.
            data[0] = (byte)(MinOut & 0xFF);
            data[1] = (byte)((MinOut >> 8) & 0xFF);
            data[2] = (byte)(MaxOut & 0xFF);
            data[3] = (byte)((MaxOut >> 8) & 0xFF);
            return data;
        }

        public void UpdateConfigFromBytes(byte[] bytes)
        {
            // Any other length throws before a field is touched, so a wrong-sized reply leaves the
            // model unchanged.
            if (bytes.Length != 6)
                throw new ArgumentException("The length of the input array must be 6.");

            StartBit = (byte)(bytes[0] & 0x1F);
            NibbleOrder = (NibbleOrder)((bytes[0] & 0x20) >> 5);
            ChannelID = (BoundChannel)((bytes[0] & 0xC0) >> 6);
            BitLength = (byte)(bytes[1] & 0x1F);
            // Rebuilds the short from its low and high bytes, reversing GetDacConfigBytes: 0xFE,
            // 0xFF gives -2.
            Offset = (short)(bytes[2] | (bytes[3] << 8));
            Multiplier = (short)(bytes[4] | (bytes[5] << 8));
            // The values just read from the device become the baseline, so they do not count as
            // edits.
            AcceptChanges();
        }

        public void UpdateLimitsFromBytes(byte[] bytes)
        {
            if (bytes.Length != 4)
                throw new ArgumentException("The length of the input array must be 4.");

            MinOut = (short)(bytes[0] | (bytes[1] << 8));
            MaxOut = (short)(bytes[2] | (bytes[3] << 8));
            AcceptChanges();
        }

        public override string ToString()
        {
            // Reports only the change state, not the settings.
            return string.Format("IsChanged: {0}", this.IsChanged);
        }
    }
}
