/*
 * Models one of two SENT-style channels: its flag, timing and mode settings, and the commands to
 * read, write, start, stop and transmit on it. The constructor picks the command ids for channel 1
 * or 2 and rejects any other id. FromBytes parses a device reply into the tracked properties and
 * then raises IsSet. GetBytes builds the seven-byte payload that WriteConfiguration sends, after
 * which AcceptChanges resets change tracking. NibbleCount, PulsePause and UnitTime also raise
 * change notices for the derived FrameTimeMin and FrameTimeMax, so bound views refresh those
 * limits.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace SentApi
{
    [Serializable]
    public class Channel : ModelBase
    {
        bool started = false;
        // Byte 0 flags
        private static readonly byte AutoStartBit = 0; // Bit 0
        private static readonly byte IdleModeBit = 1; // Bit 1
        /// <summary>
        /// 0b111 &lt;&lt; 5 is 0xE0, so the packed nibble count ranges from 0 to 7.
        /// </summary>
        private static readonly byte NibbleCountMask = (byte)((0b111 << 5) & 0xff); // Bits 5-7
        // Byte 1 flags
        private static readonly byte PulsePauseBit = 0; // Bit 0
        private static readonly byte SignalPolarityBit = 5; // Bit 5
        private static readonly byte SPCEnabledBit = 7; // Bit 7

        /// <summary>
        /// 0b11 &lt;&lt; 3 is 0x18, a two-bit CrcMode field in byte 0.
        /// </summary>
        private static readonly byte CrcMask = (byte)((0b11 << 3) & 0xff);//bit 3-4

        /// <summary>
        /// 0b11 &lt;&lt; 1 is 0x06, a two-bit ForwardEchoMode field in byte 1.
        /// </summary>
        private static readonly byte FwEchoMask = (byte)((0b11 << 1) & 0xff); // Bit 1-2 Forward Echo Mode


        /// <summary>
        /// Covers the same bit positions as CrcMask, but is applied to byte 1 instead of byte 0.
        /// </summary>
        private static readonly byte SlowChannelModeMask = (byte)(0b11 << 3); // Bits 3-4


        private readonly byte readConfigID;
        private readonly byte writeConfigID;
        /// <summary>
        /// Public, unlike the other command ids. Like them, it is chosen per channel in the
        /// constructor.
        /// </summary>
        public readonly byte writeCounterID;

        private readonly byte startID;
        private readonly byte stopID;
        private readonly byte sendID;




        private bool autoStart;
        private bool pulsePause;
        private bool spcEnabled;

        private byte nibbleCount;
        /// <summary>
        /// Held as a decimal; on the wire it is a ushort in hundredths, so 3.25 travels as 325.
        /// </summary>
        private decimal unitTime;
        private UInt16 pulsePauseFramePeriod;
        private Direction direction;
        private CrcMode crcMode;
        private ForwardEchoMode fwEchoMode;
        private SlowChannelMode slowChannelMode;
        private bool isSet = false;
        bool _swapFastDataNibbles;

        bool _slowChannelTxCrcFault;

        public bool Started { get => started; set => OnPropertyChanged(ref started, value); }

        public bool IsTX => direction == Direction.Tx;

        public int ChannelID { get; set; }

        public bool ShowBindingWarning { get; set; }

        public SlowChannelMode SlowChannelMode
        {
            get { return slowChannelMode; }

            set { OnTrackedPropertyChanged(ref slowChannelMode, value); }

        }


        public bool AutoStart
        {
            get { return autoStart; }
            set { OnTrackedPropertyChanged(ref autoStart, value); }
        }
        public Direction Direction
        {
            get { return direction; }
            set
            {
                // IsTX is derived from direction, so its change notice is raised in the same step.
                OnTrackedPropertyChanged(ref direction, value); InvokePropertyChanged("IsTX");
            }
        }

        public CrcMode CrcMode
        {
            get { return crcMode; }
            set { OnTrackedPropertyChanged(ref crcMode, value); }
        }
        public byte NibbleCount
        {
            get { return nibbleCount; }
            set
            {
                OnTrackedPropertyChanged(ref nibbleCount, value);
                InvokePropertyChanged(nameof(FrameTimeMin));
                InvokePropertyChanged(nameof(FrameTimeMax));
            }
        }
        public bool PulsePause
        {
            get { return pulsePause; }
            set
            {
                OnTrackedPropertyChanged(ref pulsePause, value);
                InvokePropertyChanged(nameof(FrameTimeMax));
                InvokePropertyChanged(nameof(FrameTimeMin));
            }
        }
        public bool SPCEnabled
        {
            get { return spcEnabled; }
            set { OnTrackedPropertyChanged(ref spcEnabled, value); }
        }
        public decimal UnitTime
        {
            get { return unitTime; }
            set
            {
                OnTrackedPropertyChanged(ref unitTime, value);
                InvokePropertyChanged(nameof(FrameTimeMin));
                InvokePropertyChanged(nameof(FrameTimeMax));
            }
        }
        public UInt16 PulsePauseFramePeriod
        {
            get { return pulsePauseFramePeriod; }
            set { OnTrackedPropertyChanged(ref pulsePauseFramePeriod, value); }
        }
        public ForwardEchoMode FwEchoMode
        {
            get { return fwEchoMode; }
            set { OnTrackedPropertyChanged(ref fwEchoMode, value); }
        }

        public bool IsSet
        {
            get { return isSet; }
            private set
            {
                OnPropertyChanged(ref isSet, value);
            }
        }

        /// <summary>
        /// Without pulse pause the minimum is 0. With it, the minimum is (120 + 27·n)·UnitTime,
        /// truncated and capped at 65535; for example n=6 and UnitTime 3 give (120+162)·3 = 846.
        /// </summary>
        public UInt16 FrameTimeMin
        {
            get
            {
                if (!PulsePause)
                {
                    return 0;
                }
                decimal time = (120 + 27 * nibbleCount) * unitTime;
                return (UInt16)Math.Min(time, UInt16.MaxValue);
            }
        }

        /// <summary>
        /// Without pulse pause the maximum is 65535. With it, the value is (848 + 12·n)·UnitTime,
        /// truncated to long and capped at 65535. For example, n=6 and UnitTime 3 give (848+72)·3 =
        /// 2760.
        /// </summary>
        public UInt16 FrameTimeMax
        {
            get
            {
                if (!PulsePause)
                {
                    return UInt16.MaxValue;
                }
                long time = (long)((848 + 12 * nibbleCount) * unitTime);
                return (UInt16)Math.Min(time, UInt16.MaxValue);
            }
        }




        public bool SwapFastDataNibbles { get => _swapFastDataNibbles; set => OnTrackedPropertyChanged(ref _swapFastDataNibbles, value); }
        public bool SlowChannelTxCrcFault { get => _slowChannelTxCrcFault; set => OnTrackedPropertyChanged(ref _slowChannelTxCrcFault, value); }

        public Channel(byte id)
        {
            ChannelID = id;
            // Any id other than 1 or 2 throws, so every instance has a complete command set.
            switch (id)
            {
                case 1:
                    readConfigID = MessageID.Channel1.ReadConfig;
                    writeConfigID = MessageID.Channel1.WriteConfig;
                    writeCounterID = MessageID.Channel1.WriteCounterConfig;

                    startID = MessageID.Channel1.Start;
                    stopID = MessageID.Channel1.Stop;
                    sendID = MessageID.Channel1.TransmitFast;

                    break;
                case 2:
                    readConfigID = MessageID.Channel2.ReadConfig;
                    writeConfigID = MessageID.Channel2.WriteConfig;
                    writeCounterID = MessageID.Channel2.WriteCounterConfig;

                    startID = MessageID.Channel2.Start;
                    stopID = MessageID.Channel2.Stop;
                    sendID = MessageID.Channel2.TransmitFast;

                    break;
                default:
                    throw new Exception(string.Format("Id has to be 1 or 2. (ID:{0})", id));
            }
        }
        public void ReadConfiguration(IPort port)
        {
            port?.Send(readConfigID, new byte[0]);
        }
        public void WriteConfiguration(IPort port)
        {
            // The payload is built from the current values, then AcceptChanges makes them the
            // baseline. A null port skips the send but still accepts the changes.
            port?.Send(writeConfigID, GetBytes());
            AcceptChanges();
        }
        public void StartChannel(IPort port)
        {
            port?.Send(startID, new byte[0]);
        }
        public void StopChannel(IPort port)
        {
            port?.Send(stopID, new byte[0]);
        }
        /// <summary>
        /// The data follows the command id unchanged.
        /// </summary>
        public void SendFrame(IPort port, byte[] data)
        {
            port?.Send(sendID, data);
        }
        public void FromBytes(byte[] data)
        {
            // Needs at least six bytes; fewer throws when indexing. A seventh byte, if the length
            // is exactly 7, sets SwapFastDataNibbles. Any other length leaves that flag as it was.
            ParseByte0(data[0]);
            ParseByte1(data[1]);

            //first two bytes are flags
            UnitTime = (decimal)BitConverter.ToUInt16(new byte[] { data[2], data[3] }, 0) / 100;
            // Both fields are little-endian pairs. Example: bytes 0x45 0x01 give 325, so UnitTime
            // becomes 3.25. Bytes 4-5 give the pulse pause period as is.
            PulsePauseFramePeriod = BitConverter.ToUInt16(new byte[] { data[4], data[5] }, 0);
            if (data.Length == 7)
                SwapFastDataNibbles = data[6] == 1;
            // Raised only after every field has been parsed.
            IsSet = true;

        }

        public byte[] GetBytes()
        {
            // The decimal-to-ushort cast truncates: 3.257 becomes 325. A UnitTime above 655.35
            // throws an OverflowException.
            decimal time = (UnitTime * 100);
            byte[] t = BitConverter.GetBytes((ushort)time);
            byte[] ppd = BitConverter.GetBytes(this.pulsePauseFramePeriod);
            // Always seven bytes, in the positions FromBytes reads.
            return new byte[]
            {
            BuildByte0(),       //1st byte is flags
            BuildByte1(),       //2nd byte is flags
            t[0] ,t[1],               //unit time
            ppd[0] ,ppd[1],    //Pulse pause time
            (byte)(SwapFastDataNibbles?1:0),                    //Swap fast data nibbles
            };

        }
        void ParseByte0(byte byte0)
        {

            AutoStart = byte0.GetBit(AutoStartBit);
            // Bit 2 set means Rx; clear means Tx.
            Direction = byte0.GetBit(2) ? Direction.Rx : Direction.Tx;
            CrcMode = (CrcMode)((byte0 & CrcMask) >> 3);
            NibbleCount = (byte)((byte0 & NibbleCountMask) >> 5);
        }
        void ParseByte1(byte byte1)
        {
            FwEchoMode = (ForwardEchoMode)((byte1 & FwEchoMask) >> 1);
            PulsePause = byte1.GetBit(PulsePauseBit);
            SPCEnabled = byte1.GetBit(SPCEnabledBit);
            SlowChannelMode = (SlowChannelMode)((byte1 & SlowChannelModeMask) >> 3);
            // 0b1000000 is 0x40, which is bit 6.
            SlowChannelTxCrcFault = (byte1 & 0b1000000) >> 6 == 1;

        }

        byte BuildByte0()
        {
            byte flags0 = 0;

            if (autoStart)
            {
                flags0 |= (1 << 0); // Set bit 0
            }

            flags0 |= (byte)direction;
            flags0 = (byte)(flags0 | ((byte)crcMode << 3)); //Set bit 3-4

            // Shifted into bits 5-7; the byte cast drops anything past bit 7. A count of 6 gives
            // 0xC0.
            flags0 = (byte)(flags0 | (byte)(nibbleCount << 5));

            return flags0;
        }
        byte BuildByte1()
        {
            byte flags1 = 0;
            if (pulsePause)
            {
                flags1 |= (1 << 0); // Set bit 0                       
            }
            // Byte 1 layout: pulse pause in bit 0, forward echo in bits 1-2, slow channel mode in
            // bits 3-4, CRC fault in bit 6 and SPC in bit 7. This matches ParseByte1.
            flags1 = (byte)(flags1 | ((byte)fwEchoMode << 1));
            flags1 = (byte)(flags1 | ((byte)slowChannelMode << 3));
            flags1 = (byte)(flags1 | ((SlowChannelTxCrcFault ? 1 : 0) << 6));
            if (spcEnabled)
            {
                flags1 |= (1 << 7); // Set bit 7
            }
            return flags1;
        }
        public override string ToString()
        {
            return string.Format("IsChanged: {0}", this.IsChanged);
        }

    }



}
