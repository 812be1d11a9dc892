/*
 * A serializable snapshot of the settings for both channels, both analogue channels and the CAN
 * ids, stored as XML through ConfigurationBase. The nested property classes copy values from live
 * Channel and AnalogueChannel objects in their constructors. Their parameterless constructors let
 * XmlSerializer create instances when loading. The snapshot holds plain values only, so it does
 * not follow later edits to the live objects.
 */
using TorvoTo.InterfaceDrivers.Common;
using System;
using System.Xml.Serialization;

namespace SentApi
{
    [Serializable]
    public class ChannelConfiguration : ConfigurationBase
    {
        [Serializable]
        public class ChannelProperties
        {
            public bool AutoStart { get; set; }
            public bool PulsePause { get; set; }
            public bool SPCEnabled { get; set; }
            public byte NibbleCount { get; set; }
            public CrcMode CrcMode { get; set; }
            public Direction Direction { get; set; }
            public decimal UnitTime { get; set; }
            public ForwardEchoMode FwEchoMode { get; set; }
            public SlowChannelMode SlowChannelMode { get; set; }
            public ushort PulsePauseFramePeriod { get; set; }
            public bool SwapFastDataNibbles { get; set; }
            public bool SlowChannelTxCrcFault { get; set; }
            /// <summary>
            /// Copies each setting once; later changes to the channel are not reflected.
            /// </summary>
            public ChannelProperties(Channel channel)
            {
                AutoStart = channel.AutoStart;
                PulsePause = channel.PulsePause;
                SPCEnabled = channel.SPCEnabled;
                NibbleCount = channel.NibbleCount;
                CrcMode = channel.CrcMode;
                Direction = channel.Direction;
                UnitTime = channel.UnitTime;
                FwEchoMode = channel.FwEchoMode;
                SlowChannelMode = channel.SlowChannelMode;
                PulsePauseFramePeriod = channel.PulsePauseFramePeriod;
                SwapFastDataNibbles = channel.SwapFastDataNibbles;
                SlowChannelTxCrcFault = channel.SlowChannelTxCrcFault;
            }
            public ChannelProperties()
            {

            }
        }
        [Serializable]
        public class AnalogueChannelProperties
        {
            public short MaxOut { get; set; }
            public short MinOut { get; set; }
            public short VoltageOffset { get; set; }
            public short VoltageMultiplier { get; set; }
            public byte StartBit { get; set; }
            public byte BitLength { get; set; }
            public byte ChannelId { get; set; }
            public NibbleOrder NibbleOrder {  get; set; }
            public AnalogueChannelProperties(AnalogueChannel channel)
            {
                MaxOut = channel.MaxOut;
                MinOut = channel.MinOut;
                // The analogue Offset and Multiplier are stored under the names VoltageOffset and
                // VoltageMultiplier.
                VoltageOffset = channel.Offset;
                VoltageMultiplier = channel.Multiplier;
                StartBit = channel.StartBit;
                BitLength = channel.BitLength;
                // The BoundChannel enum is narrowed to a byte so it serializes as a number.
                ChannelId = (byte)channel.ChannelID;
                NibbleOrder = channel.NibbleOrder;
            }
            public AnalogueChannelProperties()
            {

            }
        }
        public ChannelProperties Channel1 { get; set; }
        public ChannelProperties Channel2 { get; set; }
        public AnalogueChannelProperties AnalogueChannel1 { get; set; }
        public AnalogueChannelProperties AnalogueChannel2 { get; set; }
        public uint RxID { get; set; }
        public uint TxID { get; set; }
        public bool ExtId {  get; set; }
        public ChannelConfiguration()
        {
        }
    }

}
