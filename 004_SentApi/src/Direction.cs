using System;

namespace SentApi
{
    [Flags]
    public enum Direction : Byte
    {
        /// <summary>
        /// Tx is zero, so HasFlag(Tx) is always true; compare values directly.
        /// </summary>
        Tx = 0x00,
        Rx = 0x04
    }
}
