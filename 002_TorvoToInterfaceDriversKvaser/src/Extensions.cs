namespace TorvoTo.InterfaceDrivers.Kvaser
{
    using System;
    using canlibCLSNET;
    using TorvoTo.InterfaceDrivers.Common;

    /// <summary>
    /// Library of extensions for ease of translation between objects
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Translates the Kvaser Canlib Status object to the library's Result object
        /// </summary>
        /// <param name="status">The Kvaser Status object</param>
        /// <returns>The library's Result object</returns>
        public static InterfaceResult ResultTranslator(this Canlib.canStatus status)
        {
            // Only canOK and canERR_NOMSG get their own results; every other status, including any
            // warning codes, collapses to Error, so callers cannot tell one failure from another
            // here.
            switch ( status )
            {
                case Canlib.canStatus.canOK:
                    return InterfaceResult.Okay;
                case Canlib.canStatus.canERR_NOMSG:
                    // No message waiting is reported as Timeout rather than Error, so an empty
                    // read is an expected outcome for the caller.
                    return InterfaceResult.Timeout;
                default:
                    return InterfaceResult.Error;
            }
        }

        /// <summary>
        /// Translates the library's internal BaudRate object to the Kvaser Canlib's BAUD_ constants
        /// </summary>
        /// <param name="baudRate">The BaudRate object</param>
        /// <returns></returns>
        public static int KvaserValue(this BaudRate baudRate)
        {
            // Only seven rates have a mapping, so a BaudRate member without a case here throws
            // instead of opening a channel at some guessed rate.
            switch ( baudRate )
            {
                case BaudRate.B10:
                    return Canlib.canBITRATE_10K;
                case BaudRate.B50:
                    return Canlib.canBITRATE_50K;
                case BaudRate.B100:
                    return Canlib.canBITRATE_100K;
                case BaudRate.B125:
                    return Canlib.canBITRATE_125K;
                case BaudRate.B250:
                    return Canlib.canBITRATE_250K;
                case BaudRate.B500:
                    return Canlib.canBITRATE_500K;
                case BaudRate.B1000:
                    return Canlib.canBITRATE_1M;
                default:
                    // Throws a plain Exception rather than KvaserException, so nothing is logged
                    // for an unsupported rate.
                    throw new Exception($"Invalid Baud Rate: {baudRate}");
            }
        }
    }
}
