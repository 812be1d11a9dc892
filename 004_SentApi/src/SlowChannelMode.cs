/*
 * Fast-only, short serial or enhanced serial mode; Message uses it to decide how Data, ID and
 * EnhancedFormat read.
 */
using System.ComponentModel.DataAnnotations;

namespace SentApi
{
    /// <summary>
    /// SENT slow channel support mode
    /// </summary>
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
