using System;

namespace SentApi
{
    public static class IPortExtensions
    {
        /// <summary>
        /// Send a command without data.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="id"></param>
        public static void Send(this IPort port, byte id) => port.Send(id, new byte[0]);

        /// <summary>
        /// Sends the enum's numeric value as one data byte; values above 255 are cut to their low
        /// byte, so BaudRate.CAN_500K would not go out as 500000.
        /// </summary>
        public static void Send(this IPort port, byte id, Enum option) => port.Send(id, new byte[] { (byte)Convert.ToInt64(option) });
    }
}
