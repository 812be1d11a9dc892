/*
 * Serializable snapshot of two channels, two analogue channels and the receive and transmit
 * identifiers, kept as plain property bags that XmlSerializer can write and read. Each nested
 * class is filled from a live model object by its copying constructor, and the SetProperties
 * extensions write the values back.
 */
using MS.SENT.Gateway.Models;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace MS.SENT.Gateway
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

            public uint UnitTime { get; set; }

            public ForwardEchoMode FwEchoMode { get; set; }

            public SlowChannelMode SlowChannelMode { get; set; }

            public ushort PulsePauseFramePeriod { get; set; }


            /// <summary>
            /// Copies every channel setting. A property added here needs a matching assignment in
            /// the SetProperties extension, or it is saved but never restored.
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
            }

            /// <summary>
            /// XmlSerializer needs this parameterless constructor to create the object before it
            /// fills the properties.
            /// </summary>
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

            /// <summary>
            /// The model's Offset and Multiplier are stored under the Voltage names. ChannelID is
            /// cast to a byte, which keeps only its low eight bits, and SetProperties casts it back
            /// to BoundChannel.
            /// </summary>
            public AnalogueChannelProperties(AnalogueChannel channel)
            {
                MaxOut = channel.MaxOut;
                MinOut = channel.MinOut;
                VoltageOffset = channel.Offset;
                VoltageMultiplier = channel.Multiplier;
                StartBit = channel.StartBit;
                BitLength = channel.BitLength;
                ChannelId = (byte)channel.ChannelID;
            }

            public AnalogueChannelProperties()
            {

            }
        }

        /// <summary>
        /// Remains null until assigned, as do the other three channel entries.
        /// </summary>
        public ChannelProperties Channel1 { get; set; }

        public ChannelProperties Channel2 { get; set; }

        public AnalogueChannelProperties AnalogueChannel1 { get; set; }

        public AnalogueChannelProperties AnalogueChannel2 { get; set; }

        public uint RxID { get; set; }

        public uint TxID { get; set; }

        public bool ExtId { get; set; }

        public ChannelConfiguration()
        {
        }
    }
}
