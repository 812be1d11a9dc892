/*
 * Integration tests for the Kvaser CAN driver on the two library channels listed by
 * KvaserInterfaceFactory, with VirtualBox on channel 1 answering the host on channel 0. They cover
 * channel discovery and reload, and classic and CAN FD frames with their flags and timestamps.
 * They also check the result codes of calls made in and out of order, transmit timeouts, and the
 * ReadError callback with its ignore list. Channels are opened, connected, disconnected and closed
 * in that order, because out-of-order calls return error results.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using canlibCLSNET;
using TorvoTo.InterfaceDrivers.Common;
using TorvoTo.InterfaceDrivers.Kvaser;
using Xunit;

namespace SentGateway.Tests
{
    public class KvaserDriverTests
    {
        [Fact]
        public void FactoryListsChannelsAndReloadsTheLibrary()
        {
            var factory = new KvaserInterfaceFactory();
            var interfaces = factory.GetInterfaces().Cast<KvaserCanInterface>().ToList();

            // Exactly two channels, numbered 0 and 1, each named and with its own serial number;
            // the other tests rely on this pair.
            Assert.Equal(new[] { 0, 1 }, interfaces.Select(i => i.ChannelID));
            Assert.All(interfaces, i => Assert.False(string.IsNullOrEmpty(i.Name)));
            Assert.NotEqual(interfaces[0].SerialNumber, interfaces[1].SerialNumber);

            // Deinitialize resets the static channel count to 0, and Refresh brings both channels
            // back.
            factory.Deinitialize();
            Assert.Equal(0, KvaserInterfaceFactory.NumberOfChannels);
            factory.Refresh();
            Assert.Equal(2, factory.GetInterfaces().Count());
        }

        [Fact]
        public void ClassicFrameTravelsBetweenTwoChannelsWithFlagsAndTimestamp()
        {
            using var box = new VirtualBox();
            var host = VirtualBox.Channel(0);
            host.Configuration = new CanInterfaceConfig { BaudRate = 500000, WriteTimeout = 200, SilentMode = false };
            var received = new BlockingCollection<FrameBase>();
            host.FrameReceived += received.Add;
            // The box answers every frame with one frame carrying 9, 8, 7 on id 0x7FF, which the
            // host must then receive.
            box.Answer = f => new FrameBase[] { VirtualBox.Frame(0x7FF, 9, 8, 7) };

            // Each call has its own success value: Open and Connect report Success, TransmitFrame
            // reports Okay, and Disconnect and Close report NOERROR.
            Assert.Equal(InterfaceResult.Success, host.Open());
            Assert.Equal(InterfaceResult.Success, host.Connect());
            // Id 0x1ABCDE does not fit in 11 bits, so IsExtended must be set before sending.
            var sent = VirtualBox.Frame(0x1ABCDE, 1, 2, 3);
            sent.IsExtended = true;
            Assert.Equal(InterfaceResult.Okay, host.TransmitFrame(sent));

            // The box must receive the id, the extended and remote flags and the data intact.
            var atBox = Assert.IsType<CanFrame>(box.Next());
            Assert.Equal(0x1ABCDE, atBox.Identifier);
            Assert.True(atBox.IsExtended);
            Assert.False(atBox.IsRemote);
            Assert.Equal(new byte[] { 1, 2, 3 }, atBox.Data);
            Assert.True(received.TryTake(out var reply, 2000));
            Assert.Equal(new byte[] { 9, 8, 7 }, reply.Data);
            // The reply's timestamp must be above zero and no earlier than the sent frame's
            // arrival at the box.
            Assert.True(reply.Timestamp >= atBox.Timestamp && reply.Timestamp > TimeSpan.Zero);

            Assert.Equal(InterfaceResult.NOERROR, host.Disconnect());
            Assert.False(host.IsConnected);
            Assert.Equal(InterfaceResult.NOERROR, host.Close());
            Assert.False(host.IsOpen);
        }

        [Fact]
        public void DisconnectReleasesBothHandlesAndAThrowingSubscriberStopsNoReception()
        {
            using var box = new VirtualBox();
            var host = VirtualBox.Channel(0);
            // The first session runs in silent mode and is opened and closed without sending
            // anything.
            host.Configuration = new CanInterfaceConfig { BaudRate = 500000, WriteTimeout = 200, SilentMode = true };
            host.Open();
            host.Connect();
            host.Disconnect();
            host.Close();

            // The silent mode ends with the channel's last handle, so a leaked receive handle keeps it.
            host.Configuration = new CanInterfaceConfig { BaudRate = 500000, WriteTimeout = 200 };
            var received = new BlockingCollection<FrameBase>();
            // The first frame (data 1) makes this subscriber throw. Reception must carry on, so
            // the second frame (data 2) still arrives and the channel stays connected and able to
            // transmit.
            host.FrameReceived += f => { if (f.Data[0] == 1) throw new InvalidOperationException(); received.Add(f); };
            host.Open();
            host.Connect();
            try
            {
                // Okay here means the host acknowledged the box's frame within the write timeout,
                // which a host still in silent mode would not do.
                Assert.Equal(InterfaceResult.Okay, box.Interface.TransmitFrame(VirtualBox.Frame(0x10, 1)));
                Assert.Equal(InterfaceResult.Okay, box.Interface.TransmitFrame(VirtualBox.Frame(0x10, 2)));
                Assert.True(received.TryTake(out var frame, 2000));
                Assert.Equal(new byte[] { 2 }, frame.Data);
                Assert.True(host.IsConnected);
                Assert.Equal(InterfaceResult.Okay, host.TransmitFrame(VirtualBox.Frame(0x11, 3)));
            }
            finally
            {
                host.Disconnect();
                host.Close();
            }
        }

        [Fact]
        public void FdFrameKeepsBitRateSwitchAndLength()
        {
            // Each call builds a new FD config with a 500 kbit/s arbitration phase, a 2 Mbit/s
            // data phase and ISO CAN FD.
            CanFDInterfaceConfig Fd() => new CanFDInterfaceConfig { BaudRate = 500000, DataPhaseBaudRate = 2000000, FDType = FDType.ISO_Enabled, WriteTimeout = 200 };
            using var box = new VirtualBox(1, Fd());
            var host = VirtualBox.Channel(0);
            host.Configuration = Fd();
            host.Open();
            host.Connect();
            try
            {
                // Twelve data bytes exceed classic CAN's eight, so the frame must travel as FD;
                // BitRateSwitch asks for the faster data phase.
                var frame = new CanFDFrame(0x10, Enumerable.Range(0, 12).Select(i => (byte)i).ToArray(), 0, 0) { BitRateSwitch = true };
                Assert.Equal(InterfaceResult.Okay, host.TransmitFrame(frame));

                var atBox = Assert.IsType<CanFDFrame>(box.Next());
                Assert.True(atBox.BitRateSwitch);
                Assert.False(atBox.IsExtended);
                // The standard id 0x10 stays non-extended, and the length of 12 survives the trip.
                Assert.Equal(12, atBox.FrameLength);
            }
            finally
            {
                host.Disconnect();
                host.Close();
            }
        }

        [Fact]
        public void CallsOutOfOrderReturnErrorResults()
        {
            var port = VirtualBox.Channel(0);
            // Calls out of order return error results instead of throwing. Connect before Open,
            // Disconnect before Connect and Close on an unopened channel each fail, and a second
            // Open gives CANINTERFACEALREADYCONNECTED.
            Assert.Equal(InterfaceResult.CANINTERFACENOTOPEN, port.Connect());
            Assert.Equal(InterfaceResult.CANINTERFACENOTCONNECTED, port.Disconnect());
            Assert.Equal(InterfaceResult.CANNOTOPENERROR, port.Close());
            Assert.Equal(InterfaceResult.Success, port.Open());
            Assert.Equal(InterfaceResult.CANINTERFACEALREADYCONNECTED, port.Open());
            Assert.Equal(InterfaceResult.Success, port.Close());
            // Creating a channel numbered above or below the listed range throws KvaserException.
            Assert.Throws<KvaserException>(() => KvaserCanInterface.Create("none", 2, 0));
            Assert.Throws<KvaserException>(() => KvaserCanInterface.Create("none", -1, 0));
        }

        [Fact]
        public void UnacknowledgedFrameTimesOutAndBusOffWriteThrowsWithLibraryText()
        {
            var port = VirtualBox.Channel(0);
            port.Configuration = new CanInterfaceConfig { BaudRate = 250000, WriteTimeout = 100 };
            port.Open();
            // Transmitting on an opened but unconnected channel throws, and the exception message
            // carries the library's status text.
            var ex = Assert.Throws<KvaserException>(() => port.TransmitFrame(VirtualBox.Frame(1, 1)));
            Assert.Contains("not on bus", ex.Message);

            port.Connect();
            try
            {
                // No other channel is on the bus here, so the frame is never acknowledged; after
                // the 100 ms WriteTimeout the call returns Error rather than throwing.
                Assert.Equal(InterfaceResult.Error, port.TransmitFrame(VirtualBox.Frame(1, 1)));
                // InnerMessage is the library's description of the status passed to the
                // constructor.
                Assert.Equal("Timeout occurred", new KvaserException("x", Canlib.canStatus.canERR_TIMEOUT).InnerMessage);
            }
            finally
            {
                port.Disconnect();
                port.Close();
            }
        }

        [Fact]
        public void ReadErrorIsRaisedUnlessIgnored()
        {
            var port = VirtualBox.Channel(0);
            var errors = new BlockingCollection<Canlib.canStatus>();
            port.ReadError = errors.Add;
            port.Open();
            port.Connect();
            // With no traffic, the reader reports canERR_NOMSG through ReadError within a second
            // of connecting.
            Assert.True(errors.TryTake(out var error, 1000));
            Assert.Equal(Canlib.canStatus.canERR_NOMSG, error);
            port.Disconnect();

            // Adding the code to IgnoredReadErrors before reconnecting keeps it from reaching
            // ReadError.
            port.IgnoredReadErrors.Add(Canlib.canStatus.canERR_NOMSG);
            port.Connect();
            // This drains codes queued before the reconnect, so only a new report within 300 ms
            // fails the test.
            while (errors.TryTake(out _)) { }
            Assert.False(errors.TryTake(out _, 300));
            port.Disconnect();
            port.Close();
        }
    }
}
