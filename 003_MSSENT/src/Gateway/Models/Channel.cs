/*
 * Holds the settings of one of two device channels and moves them to and from a port as a six-byte
 * record. The constructor fixes the command codes from the channel number. ReadConfiguration asks
 * the port for the record, and FromBytes decodes a reply into the properties. WriteConfiguration
 * encodes the properties with GetBytes, sends them and then calls AcceptChanges. Each setter that
 * feeds FrameTimeMin, FrameTimeMax or IsTX also raises a notification for that derived property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MS.SENT.Gateway.MVVM;

namespace MS.SENT.Gateway.Models
{
    [Serializable]
    public class Channel : ModelBase
    {
        /// <summary>
        /// These command codes are set once, by the constructor, from the channel number. Channel
        /// 2's codes are channel 1's plus ten: 0x01 becomes 0x0B, 0x15 becomes 0x1F and 0x29
        /// becomes 0x33.
        /// </summary>
        readonly byte GetConfigurationCommandID;
        readonly byte SetConfigurationCommandID;
        readonly byte StartCommandID;
        readonly byte StopCommandID;
        readonly byte BroadcastCommandID;

        bool autoStart;
        Direction direction;
        CrcMode crcMode;
        byte nibbleCount;
        bool pulsePause;
        bool spcEnabled;
        uint unitTime;
        ushort pulsePauseFramePeriod;
        ForwardEchoMode forwardEchoMode;
        SlowChannelMode slowChannelMode;
        bool isSet;

        bool started;
        public bool Started
        {
            get { return started; }
            set { OnPropertyChanged(ref started, value); }
        }

        public bool IsTX { get { return Direction == Direction.Tx; } }

        public int ChannelID { get; set; }

        bool showBindingWarning;
        /// <summary>
        /// Unlike the neighbouring properties, this setter stores the value directly and raises no
        /// change notification.
        /// </summary>
        public bool ShowBindingWarning
        {
        get { return showBindingWarning; }
        set { showBindingWarning = value; }
        }

        #region properties

        public SlowChannelMode SlowChannelMode
        {
            get => slowChannelMode;
            set => OnTrackedPropertyChanged(ref slowChannelMode, value, true);
        }

        public bool AutoStart
        {
            get => autoStart;
            set => OnTrackedPropertyChanged(ref autoStart, value, true);
        }

        public Direction Direction
        {
            get => direction;
            // IsTX is computed from Direction, so its notification is raised here after every
            // Direction change.
            set
            {
                OnTrackedPropertyChanged(ref direction, value, true);
                InvokePropertyChanged(nameof(IsTX));
            }
        }

        public CrcMode CrcMode
        {
            get => crcMode;
            set => OnTrackedPropertyChanged(ref crcMode, value, true);
        }

        /// <summary>
        /// When decoded from a record, the value comes from the top three bits of byte 0, so it is
        /// 0–7.
        /// </summary>
        public byte NibbleCount
        {
            get => nibbleCount;
            set
            {
                OnTrackedPropertyChanged(ref nibbleCount, value, true);
                InvokePropertyChanged(nameof(FrameTimeMax));
                InvokePropertyChanged(nameof(FrameTimeMin));
            }
        }

        public bool PulsePause
        {
            get => pulsePause;
            set
            {
                OnTrackedPropertyChanged(ref pulsePause, value, true);
                InvokePropertyChanged(nameof(FrameTimeMin));
                InvokePropertyChanged(nameof(FrameTimeMax));
            }
        }

        public bool SPCEnabled
        {
            get => spcEnabled;
            set
            {
                OnTrackedPropertyChanged(ref spcEnabled, value, true);
            }
        }

        public uint UnitTime
        {
            get => unitTime;
            set
            {
                OnTrackedPropertyChanged(ref unitTime, value, true);
                InvokePropertyChanged(nameof(FrameTimeMax));
                InvokePropertyChanged(nameof(FrameTimeMin));
            }
        }

        public ushort PulsePauseFramePeriod            
        {
            get => pulsePauseFramePeriod;
            set => OnTrackedPropertyChanged(ref pulsePauseFramePeriod, value, true);
        }


        public ForwardEchoMode FwEchoMode
        {
            get => forwardEchoMode;
            set => OnTrackedPropertyChanged(ref forwardEchoMode, value, true);
        }

        /// <summary>
        /// The setter is private, and only FromBytes sets it, to true once a received record has
        /// been decoded.
        /// </summary>
        public bool IsSet
        {
            get => isSet;
            private set { OnPropertyChanged(ref isSet, value); }
        }

        public ushort FrameTimeMin
        {
            // Worked example: 8 nibbles at unit time 3 gives (120 + 216) * 3 = 1008. Like the
            // maximum, the product is clamped to 65535 before the cast, so it never wraps.
            get => (ushort)(PulsePause ? Math.Min(((120 + 27 * nibbleCount) * unitTime), 65535) : 0);
        }
        /// <summary>
        /// With PulsePause off, the maximum is 65535. With it on, 8 nibbles at unit time 3 gives
        /// (848 + 96) * 3 = 2832.
        /// </summary>
        public ushort FrameTimeMax
        {
            get => (ushort)(PulsePause ? Math.Min(((848 + 12 * nibbleCount) * unitTime), 65535) : 65535);                
        }
        #endregion

        public Channel(byte id) : base()
        {
            ChannelID = id;
            // Only ids 1 and 2 are accepted; any other value throws, so no channel is built
            // without command codes.
            switch (id)
            {
                case 1:
                    GetConfigurationCommandID = 0x01;
                    SetConfigurationCommandID = 0x02;
                    StartCommandID            = 0x15;
                    StopCommandID             = 0x16;
                    BroadcastCommandID        = 0x29;
                    break;
                case 2:
                    GetConfigurationCommandID = 0x0B;
                    SetConfigurationCommandID = 0x0C;
                    StartCommandID            = 0x1F;
                    StopCommandID             = 0x20;
                    BroadcastCommandID        = 0x33;
                    break;
                default:
                    throw new System.Exception($"Channel ID is invalid! (actual:{id})");
            }
        }

        public void ReadConfiguration(IPort port)
        {
            if (port != null)
                port.Send(GetConfigurationCommandID, new byte[]{ });
        }

        public void WriteConfiguration(IPort port)
        {
            if (port != null)
                port.Send(SetConfigurationCommandID, GetBytes());
            // This runs even when port is null, after any send has been attempted.
            AcceptChanges();
        }

        public void StartChannel(IPort port)
        {
            // A null port sends nothing; StopChannel and SendFrame behave the same way.
            port?.Send(StartCommandID, new byte[]{ });
        }

        public void StopChannel(IPort port)
        {
            port?.Send(StopCommandID, new byte[] { });
        }

        public void SendFrame(IPort port, byte[] data)
        {
            port?.Send(BroadcastCommandID, data);
        }

        /// <summary>
        /// The data must hold at least six bytes, since indexes 0–5 are read. A shorter array
        /// throws IndexOutOfRangeException partway through, after byte 0's settings are already
        /// applied.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            // Parse the configuration bytes of a channel
            parseByte0(data[0]);
            parseByte1(data[1]);

            // Divide by 100, because the unit time value provided
            // by the PST is in 0.01 microsecond steps
            UnitTime = BitConverter.ToUInt16(new byte[] { data[2], data[3] }, 0) / 100u;
            // The value is the two raw bytes, taken low byte first, with no scaling.
            PulsePauseFramePeriod = BitConverter.ToUInt16(new byte[] { data[4], data[5] }, 0);

            GetBytes();
            IsSet = true;
        }

        // The conversion from settings object to byte[]
        public byte[] GetBytes()
        {
            // Single byte members
            byte b0 = getFirstByte();
            byte b1 = getSecondByte();

            // Multi byte members, the lest significant byte goes first
            byte[] unitTimeFull = BitConverter.GetBytes((ushort)(UnitTime * 100));
            // The bytes are UnitTime times 100. Because FromBytes used integer division, a
            // received raw 1250 becomes 12 and is encoded again as 1200.
            byte b2 = unitTimeFull[0];
            byte b3 = unitTimeFull[1];
            byte[] framePeriodFull = BitConverter.GetBytes(PulsePauseFramePeriod);
            byte b4 = framePeriodFull[0];
            byte b5 = framePeriodFull[1];

            // Return the array
            return new byte[] { b0, b1, b2, b3, b4, b5 };
        }

        /// <summary>
        /// Byte 0 layout: bit 0 is auto start, bit 2 is direction, bits 3–4 are the CRC mode and
        /// bits 5–7 are the nibble count.
        /// </summary>
        private void parseByte0(byte b)
        {
            // Single byte members
            AutoStart = b.GetBit(0x00);
            Direction = b.GetBit(0x02) ? Direction.Rx : Direction.Tx;
            // The mask 0x18 keeps bits 3–4; for example, 0x10 gives (0x10 >> 3) = 2.
            CrcMode = (CrcMode)((b & 0x18) >> 3);
            NibbleCount = (byte)((b & 0xE0) >> 5);             
        }

        /// <summary>
        /// Byte 1 layout: bit 0 is pulse pause, bits 1–2 are the forward echo mode, bits 3–4 are
        /// the slow channel mode and bit 7 enables SPC.
        /// </summary>
        private void parseByte1(byte b)
        {
            FwEchoMode = (ForwardEchoMode)((b & 0x06) >> 1);
            PulsePause = b.GetBit(0x00);
            SPCEnabled = b.GetBit(0x07);
            SlowChannelMode = (SlowChannelMode)((b & 0x18) >> 3);
        }

        /// <summary>
        /// This builds byte 0 for GetBytes, placing each property back at the bit positions that
        /// parseByte0 reads.
        /// </summary>
        private byte getFirstByte()
        {
            byte b = 0x00;
            #region single byte members
            if (AutoStart)                       b |= 0x01;
                                                 b |= (byte)Direction;
            b |= (byte)((byte)CrcMode << 3);
            b |= (byte)(NibbleCount << 5);

            #endregion
            return b;
        }
        /// <summary>
        /// This builds byte 1 for GetBytes using the same bit positions that parseByte1 decodes.
        /// </summary>
        private byte getSecondByte()
        {
            byte b = 0x00;
            if (PulsePause) b |= 0x01;
            b |= (byte)((byte)FwEchoMode << 1);
            b |= (byte)((byte)SlowChannelMode << 3);
            if (SPCEnabled)  b |= 0x80;

            return b;
        }

        public override string ToString()
        {
            // The text shows only the change state, not any of the channel settings.
            return string.Format("IsChanged: {0}", IsChanged);
        }
    }
}
