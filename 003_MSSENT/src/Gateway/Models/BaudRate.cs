/*
 * Lists the serial and CAN bit rates a connection can use, each value being the rate in bits per
 * second. The Display attribute's resource type sorts the entries into an RS232 group and a CAN
 * group, and DefaultValue(true) flags one entry in each group.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

// ReSharper disable once CheckNamespace
namespace MS.SENT.Gateway.Models
{
	public enum BaudRate
	{
		[Display(Name = "115200", ResourceType = typeof(RS232))]
		[DefaultValue(true)]
		RS232_115200 = 115200,

		[Display(Name = "9600", ResourceType = typeof(RS232))]
		RS232_9600 = 9600,

		[Display(Name = "19200", ResourceType = typeof(RS232))]
		RS232_19200 = 19200,


		/// <summary>
		/// The CAN entries start here and run from 10K to 1M; 500K is the flagged entry.
		/// </summary>
		[Display(Name = "500K", ResourceType = typeof(CAN))]
		[DefaultValue(true)]
		CAN_500K = 500000,

		[Display(Name = "10K", ResourceType = typeof(CAN))]
		CAN_10K = 10000,

		[Display(Name = "50K", ResourceType = typeof(CAN))]
		CAN_50K = 50000,

		[Display(Name = "100K", ResourceType = typeof(CAN))]
		CAN_100K = 100000,

		[Display(Name = "125K", ResourceType = typeof(CAN))]
		CAN_125K = 125000,

		[Display(Name = "250K", ResourceType = typeof(CAN))]
		CAN_250K = 250000,

		[Display(Name = "1M", ResourceType = typeof(CAN))]
		CAN_1M = 1000000
	}
}
