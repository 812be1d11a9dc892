/*
 * Checks how SensorDefinition turns parsed fast and slow frames into sensor readings, filtered by
 * channel, frame kind and slow id, and scaled by multiplier and offset.
 */
using System;
using MS.SENT.Gateway.Models;
using SentApi;
using Xunit;

namespace SentGateway.Tests
{
    public class SensorDefinitionTests
    {
        [Fact]
        public void FramesBecomeSensorReadingsOnlyForTheirChannelAndSlowId()
        {
            // Fast frame on channel 1 with the nibbles 3, A, 5.
            var fast = Message.ParseFrame(new byte[] { 0x30, 0xA3, 0x05, 0x00 }, Direction.RS232, 1, false, 1500);
            var intel = new SensorDefinition { Name = "Pressure", Length = 12, Multiplier = 0.5, Offset = -10, Unit = "kPa" };

            var reading = intel.ConvertToSensorMessage(fast);
            // Intel order puts the first nibble lowest, so 3, A, 5 gives 0x5A3, which is then
            // multiplied by 0.5 and reduced by 10.
            Assert.Equal(0x5A3 * 0.5 - 10, reading.SensorValue);
            Assert.False(reading.Slow);
            Assert.Equal(1, reading.Channel);
            Assert.Equal(TimeSpan.FromMilliseconds(1500), reading.Time);
            Assert.Equal("Pressure", reading.SensorName);
            Assert.Equal("kPa", reading.Unit);

            var motorola = new SensorDefinition { Length = 12, Encoding = Encoding.Motorola };
            // Motorola order puts the first nibble highest, giving 0x3A5.
            Assert.Equal(0x3A5, motorola.ConvertToSensorMessage(fast).SensorValue);

            var channelTwo = new SensorDefinition { Length = 12, Channel = SensorChannel.Two };
            // The frame is on channel 1, so a channel-two definition returns null rather than a
            // reading.
            Assert.Null(channelTwo.ConvertToSensorMessage(fast));

            // Enhanced serial slow frame with id 0x23 and data 12 34.
            var slow = Message.ParseSlowFrame(new byte[] { 0x23, 0x12, 0x34, 0x40, 0x00 }, Direction.RS232, 2);
            var slowDefinition = new SensorDefinition { SlowChannel = true, SlowId = 0x23, StartBit = 4, Length = 8 };
            var slowReading = slowDefinition.ConvertToSensorMessage(slow);
            // The slow data bytes 12 34 combine first byte lowest into 0x3412; shifting right by
            // StartBit 4 and keeping 8 bits gives 0x41.
            Assert.Equal(0x41, slowReading.SensorValue);
            Assert.True(slowReading.Slow);
            Assert.Equal(2, slowReading.Channel);

            // A different slow id, a slow definition given a fast frame, or a fast definition
            // given a slow frame all return null.
            Assert.Null(new SensorDefinition { SlowChannel = true, SlowId = 0x24, Length = 8 }.ConvertToSensorMessage(slow));
            Assert.Null(slowDefinition.ConvertToSensorMessage(fast));
            Assert.Null(intel.ConvertToSensorMessage(slow));
        }
    }
}
