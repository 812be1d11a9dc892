/*
 * Turns reply payloads of unit queries into values; a payload too short for a field throws.
 */
using System;

namespace SentApi
{
    /// <summary>
    /// A static class for building and parsing trace messages.
    /// </summary>
    public static class ParseUtils
    {
        public static (int HwVersion, int ProductCode, int Revision) ParseHwInfo(byte[] msg) => (BitConverter.ToUInt16(msg, 0), BitConverter.ToUInt16(msg, 2), BitConverter.ToUInt16(msg, 4));
        /// <summary>
        /// Bit 0 is IsBootloader and bit 1 is HasFw, so 0x03 gives (true, true).
        /// </summary>
        public static (bool IsBootloader, bool HasFw) ParseStatus(byte[] msg) => ((msg[0] & 0b01) == 0b01, (msg[0] & 0b10) == 0b10);
        public static string ParseSerialNumber(byte[] msg) => BitConverter.ToUInt32(msg, 0).ToString("X8");
        /// <summary>
        /// Minor is the first byte and Major the second, so {0x05, 0x02} gives Major 2, Minor 5.
        /// </summary>
        public static (int Major, int Minor) ParseSwInfo(byte[] msg) => (msg[1], msg[0]);
        /// <summary>
        /// A reply is a success only when it is exactly the single byte 0x01.
        /// </summary>
        public static bool Success(byte[] msg) => msg.Length == 1 && msg[0] == 0x01;
    }
}
