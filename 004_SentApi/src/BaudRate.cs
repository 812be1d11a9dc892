/*
 * Serial and CAN bit rates the unit can run at. RS232.Connect parses the Display Name text as the
 * serial rate, so RS232 names must stay plain integers. RS232 members hold small codes that
 * SetBaudRate sends as one byte. CAN members hold the rate itself.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SentApi
{
    public enum BaudRate
    {
        /// <summary>
        /// The code values do not follow rate order: 115200 has code 1 and 19200 has code 0.
        /// </summary>
        [DefaultValue(true)]
        [Display(Name = "115200", ResourceType = typeof(RS232))]
        RS232_115200 = 1,
        [Display(Name = "19200", ResourceType = typeof(RS232))]
        RS232_19200 = 0,
        [Display(Name = "230400", ResourceType = typeof(RS232))]
        RS232_230400 = 2,
        [Display(Name = "460800", ResourceType = typeof(RS232))]
        RS232_460800 = 3,
        [Display(Name = "921600", ResourceType = typeof(RS232))]
        RS232_921600 = 4,

        /// <summary>
        /// Each CAN value is its bit rate in bits per second, for example 500K is 500000.
        /// </summary>
        [Display(Name = "500K", ResourceType = typeof(CAN))]
        CAN_500K = 500_000,
        [Display(Name = "10K", ResourceType = typeof(CAN))]
        CAN_10K = 10_000,
        [Display(Name = "50K", ResourceType = typeof(CAN))]
        CAN_50K = 50_000,
        [Display(Name = "100K", ResourceType = typeof(CAN))]
        CAN_100K = 100_000,
        [Display(Name = "125K", ResourceType = typeof(CAN))]
        CAN_125K = 125_000,
        [Display(Name = "250K", ResourceType = typeof(CAN))]
        CAN_250K = 250_000,
        [Display(Name = "1M", ResourceType = typeof(CAN))]
        CAN_1M = 1_000_000
    }
}
