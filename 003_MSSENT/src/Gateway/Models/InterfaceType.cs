// ReSharper disable once CheckNamespace
namespace MS.SENT.Gateway.Models
{
	/// <summary>
	/// Selects the IPort implementation and valid baud rates.
	/// </summary>
	public enum InterfaceType
	{
		RS232,
		CAN
	}
}
