// ReSharper disable once CheckNamespace
namespace MS.SENT.Gateway.Models
{
	public enum ConnectionState
	{
		Disconnected,
		PortConnected,
		Channel1Ready = PortConnected + 2,
		Channel2Ready = PortConnected + 4,
		/// <summary>
		/// Channel1Ready is 3 and Channel2Ready is 5, so ChannelsReady is 3 | 5 = 7.
		/// </summary>
		ChannelsReady = Channel1Ready | Channel2Ready
	}
}
