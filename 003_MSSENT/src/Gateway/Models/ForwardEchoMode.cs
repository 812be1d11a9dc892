/*
 * Display names describe each echo option: no echo, a fixed 100 ms interval, or on change plus 1
 * s.
 */
using System.ComponentModel.DataAnnotations;
// ReSharper disable once CheckNamespace

namespace MS.SENT.Gateway.Models
{
	public enum ForwardEchoMode
	{
		[Display(Name = "Fast as possible / No echo")] NoEcho,

		[Display(Name = "Fixed 100ms")] Fixed,

		[Display(Name = "On change + 1s")] OnChange
	}
}
