using System;
using System.Collections.Concurrent;
using System.Linq;
using TorvoTo.InterfaceDrivers.Common;
using TorvoTo.InterfaceDrivers.Kvaser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SentGateway.Tests
{
    /// <summary>
    /// Test helper: plays the gateway box on a virtual CAN channel, keeps every frame it receives
    /// and sends what Answer returns for it.
    /// </summary>
    internal sealed class VirtualBox : IDisposable
    {
        public readonly KvaserCanInterface Interface;
        public readonly BlockingCollection<FrameBase> Received = new BlockingCollection<FrameBase>();
        public Func<FrameBase, FrameBase[]> Answer = frame => new FrameBase[0];

        public VirtualBox(int channel = 1, InterfaceConfigBase config = null)
        {
            Interface = Channel(channel);
            Interface.Configuration = config ?? new CanInterfaceConfig { BaudRate = 500000, WriteTimeout = 200 };
            Interface.FrameReceived += frame =>
            {
                Received.Add(frame);
                foreach (var reply in Answer(frame))
                    Interface.TransmitFrame(reply);
            };
            Assert.Equal(InterfaceResult.Success, Interface.Open());
            Assert.Equal(InterfaceResult.Success, Interface.Connect());
        }

        public FrameBase Next(int timeoutMs = 2000)
        {
            Assert.True(Received.TryTake(out var frame, timeoutMs), "no frame reached the box");
            return frame;
        }

        /// <summary>
        /// A channel as the program gets it: the factory loads the library and lists the channels.
        /// </summary>
        public static KvaserCanInterface Channel(int index) => (KvaserCanInterface)new KvaserInterfaceFactory().GetInterfaces().ElementAt(index);

        public static CanFrame Frame(int id, params byte[] data) => new CanFrame(id, data, 0, 0);

        public void Dispose()
        {
            if (Interface.IsConnected)
                Interface.Disconnect();
            if (Interface.IsOpen)
                Interface.Close();
        }
    }
}
