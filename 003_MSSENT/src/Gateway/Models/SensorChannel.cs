using System;

namespace MS.SENT.Gateway.Models
{
    /// <summary>
    /// SENT channels a sensor definition reads, as a mask of the channel numbers 1 and 2.
    /// </summary>
    [Flags]
    public enum SensorChannel
    {
        One = 1,
        Two = 2,
        Any = One | Two
    }
}
