/*
 * Unit tests for the SentApi codecs that need no hardware. Fast and slow SENT frames are parsed by
 * both Message and DataModel and written back to bytes. Channel and AnalogueChannel settings are
 * packed and unpacked, and their configuration commands are captured through a recording port so
 * the message ids can be checked in order. Further tests read device replies with ParseUtils and
 * check that a cloned ChannelConfiguration restores the same bytes into a fresh channel.
 */
using System;
using System.Collections.Generic;
using SentApi;
using Xunit;

namespace SentGateway.Tests
{
    public class CodecTests
    {
        /// <summary>
        /// Test helper: an IPort that keeps what is sent through it.
        /// </summary>
        private class RecordingPort : IPort
        {
            /// <summary>
            /// Each Send call is appended in call order, so tests compare the whole sequence of ids
            /// and can index a single payload.
            /// </summary>
            public readonly List<(byte Id, byte[] Data)> Sent = new List<(byte, byte[])>();
            /// <summary>
            /// Subscriptions are discarded, so this port never raises a transmission failure.
            /// </summary>
            public event EventHandler TransmittingFailed { add { } remove { } }
            public EventHandler<DataEventArgs> DataReceived { get; set; }
            public bool IsConnected => true;
            public string PortName => "recording";
            public void Connect(BaudRate baudRate) { }
            public void Disconnect() { }
            public void StartChannel(int id) { }
            public void Send(byte id, byte[] data) => Sent.Add((id, data));
            public void ReadSN() { }
            public void ReadHW() { }
            public void ReadSW() { }
            public void ReadStatus() { }
        }

        /// <summary>
        /// The same five raw bytes are parsed twice; only the order within each nibble pair changes
        /// with swap, while status and CRC stay put.
        /// </summary>
        [Theory]
        [InlineData(false, new byte[] { 1, 2, 3, 4, 5, 6 })]
        [InlineData(true, new byte[] { 2, 1, 4, 3, 6, 5 })]
        public void FastFrameIsUnpackedWithAndWithoutNibbleSwap(bool swap, byte[] nibbles)
        {
            // As the expected results show, the first byte holds status 3 in its low nibble and
            // the number of data nibbles (6) in its high one. Each data byte then yields its low
            // nibble before its high one (0x21 gives 1, 2), and the low nibble 5 of the last byte
            // is the received CRC.
            var raw = new byte[] { 0x63, 0x21, 0x43, 0x65, 0xA5 };
            // The third argument is the channel and the last is a timestamp in milliseconds, which
            // comes back as a TimeSpan.
            var msg = Message.ParseFrame(raw, Direction.Rx, 2, swap, 1500);

            Assert.Equal(nibbles, msg.Data);
            Assert.Equal(3, msg.Status);
            Assert.Equal(5, msg.CrcReceived);
            // The calculated CRC is kept apart from the received one, so a mismatch such as 0xA
            // against 5 stays visible instead of failing the parse.
            Assert.Equal(0xA, msg.CrcCalculated);
            // A fast frame leaves ID null.
            Assert.Null(msg.ID);
            Assert.Equal(TimeSpan.FromMilliseconds(1500), msg.TimeSpan);
            // GetFastFrameBytes writes the first byte back unchanged, then one nibble per byte in
            // the parsed (possibly swapped) order, then a closing zero byte.
            Assert.Equal(new byte[] { 0x63, nibbles[0], nibbles[1], nibbles[2], nibbles[3], nibbles[4], nibbles[5], 0 }, msg.GetFastFrameBytes());
            // DataModel takes no swap flag, so it is compared only against the unswapped parse.
            if (!swap)
                Assert.Equal(msg.Data, new DataModel(raw, Direction.Rx, 2, 1500).Data);
        }

        [Fact]
        public void OddNibbleCountStopsAfterTheLowNibble()
        {
            // 0x30 announces three nibbles with status 0, 0x21 yields 1 and 2, and 0x93 yields
            // only its low nibble 3; its high nibble 9 is dropped because the count is reached.
            var raw = new byte[] { 0x30, 0x21, 0x93, 0x00 };
            Assert.Equal(new byte[] { 1, 2, 3 }, Message.ParseFrame(raw, Direction.Rx, 1, false).Data);
            // DataModel's constructor follows the same rule, here with channel 1 and timestamp 0.
            Assert.Equal(new byte[] { 1, 2, 3 }, new DataModel(raw, Direction.Rx, 1, 0).Data);
        }

        [Fact]
        public void SlowFramesRoundTrip()
        {
            // As asserted, byte 0 is the id 0x12, and byte 3 carries the 0xC0 bits for the
            // enhanced format next to the received CRC 0x15 in its low bits. The calculated CRC is
            // expected to equal the last byte, 0x2A.
            var enhanced = new byte[] { 0x12, 0xAB, 0xCD, 0xC0 | 0x15, 0x2A };
            var msg = Message.ParseSlowFrame(enhanced, Direction.Rx, 1);
            Assert.Equal(SlowChannelMode.EnhancedSerial, msg.Frame);
            Assert.True(msg.EnhancedFormat);
            Assert.Equal((byte)0x12, msg.ID);
            Assert.Equal(0x15, msg.CrcReceived);
            Assert.Equal(0x2A, msg.CrcCalculated);
            // GetSlowFrameBytes must rebuild the exact five input bytes, both from Message and
            // from DataModel's static parser.
            Assert.Equal(enhanced, msg.GetSlowFrameBytes());
            Assert.Equal(enhanced, DataModel.ParseSlowFrame(enhanced).GetSlowFrameBytes());

            // With the upper bits of byte 3 clear (0x03), the frame is short serial and its data
            // is the single byte 0x07 from byte 1.
            var shortSerial = new byte[] { 0x05, 0x07, 0x00, 0x03, 0x04 };
            msg = Message.ParseSlowFrame(shortSerial, Direction.Rx, 1);
            Assert.Equal(SlowChannelMode.ShortSerial, msg.Frame);
            Assert.Equal(new byte[] { 0x07 }, msg.Data);
            Assert.Equal(shortSerial, msg.GetSlowFrameBytes());
            Assert.Equal(new byte[] { 0x07 }, DataModel.ParseSlowFrame(shortSerial).Data);

            // Slow frames here are five bytes; both parsers reject a four-byte input with
            // FormatException.
            Assert.Throws<FormatException>(() => Message.ParseSlowFrame(new byte[4], Direction.Rx, 1));
            Assert.Throws<FormatException>(() => DataModel.ParseSlowFrame(new byte[4]));
        }

        [Fact]
        public void ChannelSettingsRoundTripAndTrackChanges()
        {
            var channel = new Channel(1);
            // The first two bytes pack the flags and modes asserted below. Bytes 4 and 5 give the
            // pulse-pause frame period 1000 in little-endian order (0xE8, 0x03), and with the
            // final byte 0 nibble swapping is expected to be off.
            var bytes = new byte[] { 0b1101_0101, 0b1101_0101, 0x2C, 0x01, 0xE8, 0x03, 0 };
            channel.FromBytes(bytes);

            Assert.True(channel.AutoStart);
            Assert.Equal(Direction.Rx, channel.Direction);
            Assert.Equal(CrcMode.SwCrc, channel.CrcMode);
            Assert.Equal(6, channel.NibbleCount);
            Assert.True(channel.PulsePause);
            Assert.Equal(ForwardEchoMode.OnChange, channel.FwEchoMode);
            Assert.Equal(SlowChannelMode.EnhancedSerial, channel.SlowChannelMode);
            Assert.True(channel.SlowChannelTxCrcFault);
            Assert.True(channel.SPCEnabled);
            Assert.Equal(1000, channel.PulsePauseFramePeriod);
            Assert.False(channel.SwapFastDataNibbles);
            // GetBytes must reproduce the input byte for byte.
            Assert.Equal(bytes, channel.GetBytes());
            // The frame time limits are derived from the current settings. Raising UnitTime to 90
            // caps the maximum at 65535, and turning pulse pause off gives a minimum of 0 with the
            // maximum still 65535.
            Assert.Equal(846, channel.FrameTimeMin);
            Assert.Equal(2760, channel.FrameTimeMax);
            channel.UnitTime = 90;
            Assert.Equal(65535, channel.FrameTimeMax);
            channel.PulsePause = false;
            Assert.Equal(0, channel.FrameTimeMin);
            Assert.Equal(65535, channel.FrameTimeMax);

            var port = new RecordingPort();
            // IsChanged is still set after FromBytes and the property writes; WriteConfiguration
            // clears it once the settings are sent.
            Assert.True(channel.IsChanged);
            channel.WriteConfiguration(port);
            Assert.False(channel.IsChanged);
            channel.ReadConfiguration(port);
            channel.StartChannel(port);
            channel.StopChannel(port);
            channel.SendFrame(port, new byte[] { 9 });
            // For channel 1, write, read, start, stop and send-frame go out as ids 0x02, 0x01,
            // 0x15, 0x16 and 0x29 in call order, and the write carries the GetBytes payload.
            Assert.Equal(new byte[] { 0x02, 0x01, 0x15, 0x16, 0x29 }, port.Sent.ConvertAll(s => s.Id));
            Assert.Equal(channel.GetBytes(), port.Sent[0].Data);
            // The Direction overload of Send reaches the port as one byte holding the enum value.
            port.Send(0x16, channel.Direction);
            Assert.Equal(new[] { (byte)Direction.Rx }, port.Sent[5].Data);

            // Channel number 3 is refused with a plain Exception, not an ArgumentException.
            Assert.Throws<Exception>(() => new Channel(3));
        }

        [Fact]
        public void AnalogueChannelBytesRoundTripAndCheckLength()
        {
            var channel = new AnalogueChannel(2)
            {
                StartBit = 3, BitLength = 12, NibbleOrder = NibbleOrder.LittleEndian,
                ChannelID = BoundChannel.Channel2, Offset = -2, Multiplier = 1000, MinOut = -5, MaxOut = 5000,
            };
            var config = channel.GetDacConfigBytes();
            var limits = channel.GetDacLimitsBytes();
            // The low bits of the first config byte hold StartBit 3 and its upper bits hold the
            // nibble order and bound channel. Then come BitLength 12, Offset -2 as little-endian
            // 0xFFFE, and Multiplier 1000 as 0x03E8. The limits are MinOut -5 (0xFFFB) and MaxOut
            // 5000 (0x1388).
            Assert.Equal(new byte[] { 0b1010_0011, 12, 0xFE, 0xFF, 0xE8, 0x03 }, config);
            Assert.Equal(new byte[] { 0xFB, 0xFF, 0x88, 0x13 }, limits);

            var port = new RecordingPort();
            channel.WriteConfiguration(port);
            channel.ReadConfiguration(port);
            // Analogue channel 2 writes with 0x4B then 0x4D and reads with 0x4C then 0x4A, so a
            // write sends config before limits and a read asks for limits first.
            Assert.Equal(new byte[] { 0x4B, 0x4D, 0x4C, 0x4A }, port.Sent.ConvertAll(s => s.Id));

            var copy = new AnalogueChannel(1);
            copy.UpdateConfigFromBytes(config);
            copy.UpdateLimitsFromBytes(limits);
            // Loading from bytes does not count as a change, so a channel filled from device
            // replies starts unchanged.
            Assert.False(copy.IsChanged);
            Assert.Equal(config, copy.GetDacConfigBytes());
            Assert.Equal(limits, copy.GetDacLimitsBytes());
            // The expected sizes are six config bytes and four limit bytes; a five-byte config and
            // a six-byte limits array both throw ArgumentException.
            Assert.Throws<ArgumentException>(() => copy.UpdateConfigFromBytes(new byte[5]));
            Assert.Throws<ArgumentException>(() => copy.UpdateLimitsFromBytes(new byte[6]));
            // The rejected calls leave the previously loaded Offset in place.
            Assert.Equal(-2, copy.Offset);
        }

        [Fact]
        public void ProgramMessageIdsAreTheIdsTheLibrarySends()
        {
            var port = new RecordingPort();
            new Channel(1).ReadConfiguration(port);
            new Channel(2).WriteConfiguration(port);
            new Channel(2).StartChannel(port);
            new Channel(2).StopChannel(port);
            new AnalogueChannel(1).ReadConfiguration(port);
            new AnalogueChannel(2).WriteConfiguration(port);
            // This ties each MessageIDs enum value to the id the channel classes actually send, in
            // call order, so renumbering one side without the other fails here.
            var expected = new[]
            {
                MessageIDs.eMI_ACK_GET_ACH1_CFG, MessageIDs.eMI_SET_ACH2_CFG, MessageIDs.eMI_ACK_START_CH2_FRAMES, MessageIDs.eMI_ACK_STOP_CH2_FRAMES,
                MessageIDs.eMI_ACK_GET_ACH1_LIMITS, MessageIDs.eMI_ACK_GET_ACH1_CONFIG, MessageIDs.eMI_ACK_SET_ACH2_CONFIG, MessageIDs.eMI_ACK_SET_ACH2_OTP_LIMITS,
            };
            Assert.Equal(expected, port.Sent.ConvertAll(s => (MessageIDs)s.Id));
        }

        [Fact]
        public void ParseUtilsReadDeviceReplies()
        {
            // Hardware info is three little-endian 16-bit words: 1, 2 and 0x0103.
            Assert.Equal((1, 2, 0x0103), ParseUtils.ParseHwInfo(new byte[] { 1, 0, 2, 0, 3, 1 }));
            // Status bit 0 sets the first flag and bit 1 sets the second.
            Assert.Equal((true, false), ParseUtils.ParseStatus(new byte[] { 0b01 }));
            Assert.Equal((false, true), ParseUtils.ParseStatus(new byte[] { 0b10 }));
            // The serial number is a little-endian 32-bit value printed as eight uppercase hex
            // digits.
            Assert.Equal("0000ABCD", ParseUtils.ParseSerialNumber(new byte[] { 0xCD, 0xAB, 0, 0 }));
            // Software info returns the second byte first: {7, 2} gives (2, 7).
            Assert.Equal((2, 7), ParseUtils.ParseSwInfo(new byte[] { 7, 2 }));
            // Success needs a reply of exactly one byte equal to 1; a longer reply or a 0 fails.
            Assert.True(ParseUtils.Success(new byte[] { 1 }));
            Assert.False(ParseUtils.Success(new byte[] { 1, 1 }));
            Assert.False(ParseUtils.Success(new byte[] { 0 }));
        }

        [Fact]
        public void ChannelConfigurationSurvivesXmlCloneAndSetProperties()
        {
            var channel = new Channel(2);
            // Channel 2 gets a different settings pattern with last byte 1, so the clone has
            // non-default values that could be lost.
            channel.FromBytes(new byte[] { 0b1100_1001, 0b1000_0011, 0x2D, 0x01, 0xE8, 0x03, 1 });
            var analogue = new AnalogueChannel(1) { StartBit = 4, BitLength = 8, Offset = -7, ChannelID = BoundChannel.Channel1 };
            var config = new ChannelConfiguration
            {
                Channel2 = channel.GetProperties(),
                AnalogueChannel1 = analogue.GetProperties(),
                RxID = 0x321, TxID = 0x123, ExtId = true,
            };

            // Clone must deep-copy: the nested property objects are new instances, while the CAN
            // ids, the extended-id flag and the unset Channel1 come through as they were.
            var clone = (ChannelConfiguration)config.Clone();

            Assert.NotSame(config.Channel2, clone.Channel2);
            Assert.Equal(0x321u, clone.RxID);
            Assert.True(clone.ExtId);
            Assert.Null(clone.Channel1);
            // Channel 2's properties restored into a channel numbered 1 give identical bytes, so
            // the settings bytes don't depend on the channel number.
            var restored = new Channel(1);
            restored.SetProperties(clone.Channel2);
            Assert.Equal(channel.GetBytes(), restored.GetBytes());
            var restoredAnalogue = new AnalogueChannel(2);
            restoredAnalogue.SetProperties(clone.AnalogueChannel1);
            Assert.Equal(analogue.GetDacConfigBytes(), restoredAnalogue.GetDacConfigBytes());

            // Configuration clones the same way, keeping the selected interface, port and display
            // options.
            var settings = (Configuration)new Configuration { SelectedInterface = 1, SelectedPort = "COM3", UseHex = true }.Clone();
            Assert.Equal("COM3", settings.SelectedPort);
            Assert.True(settings.UseHex);
        }
    }
}
