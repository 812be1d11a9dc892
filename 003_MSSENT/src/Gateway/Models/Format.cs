// ReSharper disable once CheckNamespace

namespace MS.SENT.Gateway.Models
{
	public enum Format
	{
		/// <summary>
		/// Number base used to display values.
		/// </summary>
		Dec,

		Hex
	}
}
