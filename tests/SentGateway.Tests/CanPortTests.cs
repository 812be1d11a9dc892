/*
 * xUnit tests of SentApi's CAN connection against a VirtualBox on the stub's virtual bus, whose
 * Answer function supplies the frames sent back for each request. Each test connects through the
 * shared helper, sends a request, and checks the bytes and identifier that went out. It then
 * checks what came back through DataReceived or ResponseTimeout, or how the connector reacts when
 * nobody answers.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using SentApi;
using Xunit;

namespace SentGateway.Tests
{
    public class CanPortTests
    {
        /// <summary>
        /// The helper connects on the first of the listed connections at 500K and checks the baud
        /// list along the way: CAN_500K is offered, CAN_100K and RS232 rates are not.
        /// </summary>
        private static Connector ConnectOnChannel0()
        {
            var connector = new Connector { SelectedInterface = InterfaceType.CAN };
            var connections = connector.AvailableConnections;
            // Two connections follow from the stub's default of two virtual channels when
            // CANLIB_VIRTUAL_CHANNELS is unset.
            Assert.Equal(2, connections.Count);
            Assert.Same(connections[0], connector.SelectedConnection);
            Assert.Contains(connector.AvailableBaudRate, b => b.Value == BaudRate.CAN_500K);
            Assert.DoesNotContain(connector.AvailableBaudRate, b => b.Value == BaudRate.CAN_100K || b.Value == BaudRate.RS232_115200);
            connector.BaudRate = BaudRate.CAN_500K;
            connector.Connect();
            Assert.True(connector.IsConnected);
            return connector;
        }

        [Fact]
        public void RequestGoesOutOnTxIdAndOnlyRxIdRepliesReachDataReceived()
        {
            using var box = new VirtualBox();
            // Each request is answered by two frames, one on 0x100 and one on DEFAULT_RX_ID. Only
            // the second may reach DataReceived.
            box.Answer = f => new[] { VirtualBox.Frame(0x100, 0x5A, 0xEE), VirtualBox.Frame((int)CAN.DEFAULT_RX_ID, 0x5A, 0x78, 0x56, 0x34, 0x12) };
            var connector = ConnectOnChannel0();
            var port = (CAN)connector.SelectedConnection;
            var replies = new BlockingCollection<DataEventArgs>();
            int timeouts = 0;
            port.DataReceived += (s, e) => replies.Add(e);
            port.ResponseTimeout += (s, id) => timeouts++;

            port.ReadSN();

            var request = box.Next();
            Assert.Equal((int)CAN.DEFAULT_TX_ID, request.Identifier);
            Assert.Equal(new byte[] { 0x5A }, request.Data);
            Assert.True(replies.TryTake(out var reply, 2000));
            Assert.Equal(0x5A, reply.ID);
            // The payload bytes 78 56 34 12 are expected to read back as "12345678".
            Assert.Equal("12345678", ParseUtils.ParseSerialNumber(reply.Data));
            // The 700 ms wait outlasts the 500 ms response timeout. A stray reply from the 0x100
            // frame, or a late timeout, would therefore show up here.
            Assert.False(replies.TryTake(out _, 700));
            Assert.Equal(0, timeouts);

            port.SetBaudRate(BaudRate.CAN_250K);
            // The 250000 bit/s rate goes out little-endian after the command byte: 0x0003D090 =
            // 250000 gives 90 D0 03 00.
            Assert.Equal(new byte[] { 0x51, 0x90, 0xD0, 0x03, 0x00, CAN.DEFAULT_SAMPLE_POINT }, box.Next().Data);
            port.SetSentTxCanId(true, 0x1FF);
            // 0x1FF is sent low byte first as FF 01, between the command byte 83 and two zero
            // bytes.
            Assert.Equal(new byte[] { 83, 0xFF, 0x01, 0, 0 }, box.Next().Data);

            Assert.Equal(2, connector.AvailableConnections.Count);
            connector.Disconnect();
            Assert.False(connector.IsConnected);
            while (replies.TryTake(out _)) { }
            // With the connector off the bus, no other channel acknowledges the box's frame, so
            // its transmit reports Error and nothing reaches DataReceived.
            Assert.Equal(TorvoTo.InterfaceDrivers.Common.InterfaceResult.Error, box.Interface.TransmitFrame(VirtualBox.Frame((int)CAN.DEFAULT_RX_ID, 0x5D, 0)));
            Assert.False(replies.TryTake(out _, 200));
        }

        [Fact]
        public void MissingReplyRaisesResponseTimeoutAfter500Ms()
        {
            using var box = new VirtualBox();
            var connector = ConnectOnChannel0();
            var port = (CAN)connector.SelectedConnection;
            var timeouts = new BlockingCollection<int>();
            port.ResponseTimeout += (s, id) => timeouts.Add(id);
            var clock = Stopwatch.StartNew();

            port.ReadStatus();

            Assert.True(timeouts.TryTake(out var id, 3000));
            Assert.Equal(0x5D, id);
            // The range leaves slack for scheduling around the 500 ms timeout.
            Assert.InRange(clock.ElapsedMilliseconds, 450, 2000);
            connector.Disconnect();
        }

        [Fact]
        public void FailedTransmitDisconnects()
        {
            // No VirtualBox is running here, so no other channel acknowledges the request and the
            // transmit fails.
            var connector = ConnectOnChannel0();
            int disconnected = 0;
            connector.Disconnected += (s, e) => disconnected++;

            connector.SelectedConnection.ReadSW();

            // The check comes right after ReadSW returns, so Disconnected must already have fired
            // once by then.
            Assert.Equal(1, disconnected);
            Assert.False(connector.IsConnected);
            Assert.False(connector.ChannelsReady);
        }

        [Fact]
        public void ChannelConfigurationIsReadFromTheBox()
        {
            var config = new byte[] { 0b1100_1001, 0b1000_0001, 0x2C, 0x01, 0xE8, 0x03, 1 };
            using var box = new VirtualBox();
            // Only command 0x0B is answered, with the command byte followed by the seven
            // configuration bytes. All other requests get no frames.
            box.Answer = f => f.Data[0] == 0x0B ? new[] { VirtualBox.Frame((int)CAN.DEFAULT_RX_ID, new byte[] { 0x0B }.Concat(config).ToArray()) } : new TorvoTo.InterfaceDrivers.Common.CanFrame[0];
            var connector = ConnectOnChannel0();
            var channel = new Channel(2);
            var replies = new BlockingCollection<DataEventArgs>();
            connector.SelectedConnection.DataReceived += (s, e) => replies.Add(e);

            channel.ReadConfiguration(connector.SelectedConnection);
            Assert.True(replies.TryTake(out var reply, 2000));
            channel.FromBytes(reply.Data);

            Assert.True(channel.IsSet);
            Assert.Equal(3m, channel.UnitTime);
            Assert.Equal(6, channel.NibbleCount);
            // GetBytes must give back exactly the seven bytes that FromBytes read.
            Assert.Equal(config, channel.GetBytes());
            // SetReady is expected to set ChannelsReady and clear Connecting.
            connector.SetReady();
            Assert.True(connector.ChannelsReady);
            Assert.False(connector.Connecting);
            connector.Disconnect();
        }
    }
}
