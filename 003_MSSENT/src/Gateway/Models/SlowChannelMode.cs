/*
 * Selects SENT slow channel handling; DataModel uses it to decide whether Data, ID and
 * EnhancedFormat apply.
 */
using System.ComponentModel.DataAnnotations;
// ReSharper disable once CheckNamespace

namespace MS.SENT.Gateway.Models
{
	public enum SlowChannelMode
	{
		[Display(Name = "Fast Channel only")]
		FastOnly = 0,

		[Display(Name = "Short Serial")]
		ShortSerial = 1,

		[Display(Name = "Enhanced Serial")]
		EnhancedSerial = 2
	}
}
