using System.ComponentModel.DataAnnotations;

namespace SentApi
{
    /// <summary>
    /// SENT channel selection for device or DAC channel
    /// </summary>
    public enum BoundChannel
    {
        [Display(Name = "Disabled")]
        Disabled = 0,
        [Display(Name = "SENT 1")]
        Channel1 = 1,
        [Display(Name = "SENT 2")]
        Channel2 = 2
    }
}
