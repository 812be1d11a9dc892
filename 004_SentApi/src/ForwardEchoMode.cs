using System.ComponentModel.DataAnnotations;

namespace SentApi
{
    /// <summary>
    /// SENT unit echo mode setting
    /// </summary>
    public enum ForwardEchoMode
    {
        [Display(Name = "Fast as possible / No echo")]
        NoEcho = 0,
        [Display(Name = "Fixed 100ms")]
        Fixed = 1,
        [Display(Name = "On change + 1s")]
        OnChange = 2
    }
}
