namespace SentApi
{
    /// <summary>
    /// CRC calculation and validation mode enum
    /// </summary>
    public enum CrcMode : byte
    {
        /// <summary>
        /// Stored in one byte.
        /// </summary>
        Off = 0,
        HwCrc = 1,
        SwCrc = 2
    }
}
