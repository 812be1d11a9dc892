// ReSharper disable once CheckNamespace
namespace MS.SENT.Gateway.Models
{
	/// <summary>
	/// Byte-sized so it fits directly into a config message.
	/// </summary>
	public enum CrcMode : byte
	{
		Off,
		HwCrc,
		SwCrc
	}
}
