/*
 * Connection state as bit flags; each channel-ready value also carries the port-connected bit.
 */
namespace SentApi
{
    public enum ConnectionState
    {
        Disconnected,
        PortConnected,
        Channel1Ready = 2 | PortConnected,
        Channel2Ready = 4 | PortConnected,
        ChannelsReady = Channel1Ready | Channel2Ready,
    }
}
