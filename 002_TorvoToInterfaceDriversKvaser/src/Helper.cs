namespace TorvoTo.InterfaceDrivers.Kvaser
{
    using System;
    using TorvoTo.InterfaceDrivers.Common;

    /// <summary>
    /// Library of internal helper functions
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Flags used in Kvaser describing frame characteristics
        /// </summary>
        [Flags]
        public enum Flags
        {
            /// <summary>
            /// Remote Transmission Request
            /// </summary>
            RTR = 1,

            /// <summary>
            /// Standard frame flag
            /// </summary>
            STD = 2,

            /// <summary>
            /// Extended frame flag
            /// </summary>
            EXT = 4,

            /// <summary>
            /// Wakeup frame flag
            /// </summary>
            WAKEUP = 8,

            /// <summary>
            /// Error Frame Flag
            /// </summary>
            ERROR_FRAME = 32,

            /// <summary>
            /// An FD message (LIB, from VCI)
            /// </summary>
            FDF = 65536,

            /// <summary>
            /// Truth flag if the frame uses Bit Rate Switching
            /// </summary>
            BRS = 131072,

            /// <summary>
            /// Truth flag if the sender is in passive error mode
            /// </summary>
            ESI = 262144
        }

        /// <summary>
        /// Decodes the kvaser flags to set the properties of a classic CAN frame
        /// </summary>
        /// <param name="frame">Frame to modify</param>
        /// <param name="flags">Kvaser flags</param>
        public static void ResolveKvaserFlags(this CanFrame frame, int flags)
        {
            // STD, WAKEUP and the FD bits are ignored here; a classic frame keeps only the error,
            // extended and remote properties.
            frame.IsErrorFrame = ( ( Flags )flags ).HasFlag( Flags.ERROR_FRAME );
            frame.IsExtended = ( ( Flags )flags ).HasFlag( Flags.EXT );
            frame.IsRemote = ( ( Flags )flags ).HasFlag( Flags.RTR );
        }

        /// <summary>
        /// Decodes the kvaser flags to set a CAN-FD frame property
        /// </summary>
        /// <param name="frame">CAN-FD frame to modify</param>
        /// <param name="flags">Kvaser flags</param>
        public static void ResolveKvaserFlags(this CanFDFrame frame, int flags)
        {
            // RTR is not read for FD frames, and FDF itself is not checked, so a classic frame's
            // flags passed here still fill in an FD frame.
            frame.IsErrorFrame = ( ( Flags )flags ).HasFlag( Flags.ERROR_FRAME );
            frame.IsExtended = ( ( Flags )flags ).HasFlag( Flags.EXT );
            // ESI marks a sender in error-passive state, and BRS marks a data phase sent at the
            // faster rate.
            frame.IsErrorPassive = ( ( Flags )flags ).HasFlag( Flags.ESI );
            frame.BitRateSwitch = ( ( Flags )flags ).HasFlag( Flags.BRS );
        }

        /// <summary>
        /// Extracts the kvaser flag for a CAN-Frame
        /// </summary>
        /// <param name="frame">CAN frame to extract flags from</param>
        /// <returns>Kvaser flags</returns>
        public static int GetKvaserFlags(this CanFrame frame)
        {
            // STD is never set, so a standard-ID frame produces 0 when it has no other properties.
            var flags = frame.IsErrorFrame ? ( int )Flags.ERROR_FRAME : 0;
            flags |= frame.IsExtended ? ( int )Flags.EXT : 0;
            flags |= frame.IsRemote ? ( int )Flags.RTR : 0;

            return flags;
        }

        /// <summary>
        /// Extracts the kvaser flags for a CAN-FD frame
        /// </summary>
        /// <param name="frame">CAN-FD frame to extract flags from</param>
        /// <returns>Kvaser flags</returns>
        public static int GetKvaserFlags(this CanFDFrame frame)
        {
            // FDF is always set so the library sends the frame as CAN-FD; for example,
            // BitRateSwitch plus IsExtended gives 65536 | 131072 | 4 = 196612.
            var flags = ( int )Flags.FDF;
            // ESI is read on receive but never written, since the error-passive indicator is set
            // by the sender's controller state, not by the caller.
            flags |= frame.BitRateSwitch ? ( int )Flags.BRS : 0;
            flags |= frame.IsErrorFrame ? ( int )Flags.ERROR_FRAME : 0;
            flags |= frame.IsExtended ? ( int )Flags.EXT : 0;

            return flags;
        }
    }
}
