namespace SentApi
{
    /// <summary>
    /// Sent analogue channel nibble order Big or Little endian
    /// </summary>
    public enum NibbleOrder
    {
        /// <summary>
        /// Order of nibbles when an analogue value is built.
        /// </summary>
        BigEndian = 0,
        LittleEndian = 1
    }
}
