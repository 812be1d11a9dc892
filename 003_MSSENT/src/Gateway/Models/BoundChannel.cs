/*
 * Says which SENT channel, if any, something is bound to; zero means disabled.
 */
using System.ComponentModel.DataAnnotations;

// ReSharper disable once CheckNamespace
namespace MS.SENT.Gateway.Models
{
	public enum BoundChannel
	{
		[Display(Name = nameof(Disabled))]
		Disabled = 0,

		[Display(Name = "SENT 1")]
		Channel1 = 1,

		[Display(Name = "SENT 2")]
		Channel2 = 2,
	}
}
