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
        Rx = 0x04,
        /// <summary>
        /// Where the Gateway program's message list says a frame came from.
        /// </summary>
        Channel1 = 0x01,
        RS232 = 0x02,
        Both = 0x08
    }
}
