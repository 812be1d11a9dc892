namespace TorvoTo.InterfaceDrivers.Kvaser
{
    /// <summary>
    /// Configuration settings held for a dedicated Kvaser device
    /// </summary>
    public class KvaserSystemConfig
    {
        /// <summary>
        /// Number of milliseconds to wait in between reads to the device.
        /// Setting this value too low can result in packet loss
        /// </summary>
        public int UsbThrottle { get; set; }

        /// <summary>
        /// Number of microseconds to wait for a message to be sent before throwing an error
        /// </summary>
        public ushort TxWaitCount { get; set; }
    }
}
