using System;

// ReSharper disable once CheckNamespace
namespace MS.SENT.Gateway.Models
{
	[Flags]
	public enum Direction : byte
	{
		Tx = 0x00,
		/// <summary>
		/// Rx is bit 2, so Tx is the value with that bit clear.
		/// </summary>
		Rx = 0x04
	}
}
