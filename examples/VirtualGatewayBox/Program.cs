// Example: SentApi talking to a gateway box over CAN, on the virtual bus of the canlib stand-in.
// The box is played here on virtual channel 1; SentApi's Connector connects on channel 0.
using System;
using System.Collections.Concurrent;
using System.Linq;
using SentApi;
using TorvoTo.InterfaceDrivers.Common;
using TorvoTo.InterfaceDrivers.Kvaser;
using BaudRate = SentApi.BaudRate;

// ElementAt(1) takes the second interface the factory lists, and throws if it lists fewer than
// two.
var box = (KvaserCanInterface)new KvaserInterfaceFactory().GetInterfaces().ElementAt(1);
// 500000 bit/s matches the BaudRate.CAN_500K that the connector is given below. On the stub bus,
// frames pass only between channels at the same bit rate, so a mismatch would leave every request
// unanswered.
box.Configuration = new CanInterfaceConfig { BaudRate = 500000, WriteTimeout = 500 };
// This runs on the box's receive thread for each frame it reads. The first data byte is taken as
// the command and picks the canned answer.
box.FrameReceived += frame =>
{
    byte[] answer = frame.Data[0] switch
    {
        0x5A => new byte[] { 0x78, 0x56, 0x34, 0x12 },                // serial number
        0x5C => new byte[] { 3, 1 },                                   // software 1.3
        0x5D => new byte[] { 0b10 },                                   // firmware present
        0x01 => new byte[] { 0xC9, 0x81, 0x2C, 0x01, 0xE8, 0x03, 0 },  // channel 1 configuration
        _ => null,
    };
    // Commands without an answer get null and stay silent, so the request loop below prints "No
    // reply" after its 2 s wait.
    if (answer != null)
        box.TransmitFrame(new CanFrame((int)CAN.DEFAULT_RX_ID, new[] { frame.Data[0] }.Concat(answer).ToArray(), 0, 0));
};
// The box is opened and put on the bus before the connector connects, so the connector's first
// requests already have a listener to acknowledge them.
box.Open();
box.Connect();

var connector = new Connector { SelectedInterface = InterfaceType.CAN };
Console.WriteLine("Connections: " + string.Join(", ", connector.AvailableConnections));
connector.BaudRate = BaudRate.CAN_500K;
connector.Connect();
Console.WriteLine($"Connected to {connector.SelectedConnection} at 500K: {connector.IsConnected}");

// DataReceived fires on another thread. The queue hands each reply to the loop, which waits for
// one reply per request before sending the next.
var replies = new BlockingCollection<DataEventArgs>();
var port = connector.SelectedConnection;
port.DataReceived += (s, e) => replies.Add(e);
var channel1 = new Channel(1);
Action[] requests = { port.ReadSN, port.ReadSW, port.ReadStatus, () => channel1.ReadConfiguration(port) };
foreach (var request in requests)
{
    request();
    if (!replies.TryTake(out var reply, 2000))
    {
        Console.WriteLine("No reply");
        continue;
    }
    // reply.ID carries the command byte that the box echoed, which is how a reply is matched to
    // its parser.
    switch (reply.ID)
    {
        case 0x5A: Console.WriteLine("Serial number: " + ParseUtils.ParseSerialNumber(reply.Data)); break;
        case 0x5C:
            var (major, minor) = ParseUtils.ParseSwInfo(reply.Data);
            Console.WriteLine($"Software version: {major}.{minor}");
            break;
        case 0x5D:
            var (isBootloader, hasFw) = ParseUtils.ParseStatus(reply.Data);
            Console.WriteLine($"Status: bootloader {isBootloader}, firmware present {hasFw}");
            break;
        case 0x01:
            channel1.FromBytes(reply.Data);
            Console.WriteLine($"Channel 1: nibbles {channel1.NibbleCount}, unit time {channel1.UnitTime} us, {channel1.Direction}, CRC {channel1.CrcMode}, auto start {channel1.AutoStart}, pulse pause {channel1.PulsePause} ({channel1.PulsePauseFramePeriod} ticks), frame time {channel1.FrameTimeMin}-{channel1.FrameTimeMax}");
            break;
    }
}

// The connector leaves the bus before the box, and the box is disconnected before it is closed.
connector.Disconnect();
box.Disconnect();
box.Close();
