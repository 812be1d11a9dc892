namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// CAN FD frame format used by an interface
    /// </summary>
    public enum FDType
    {
        /// <summary>
        /// ISO 11898-1 CAN FD
        /// </summary>
        ISO_Enabled,

        /// <summary>
        /// Non-ISO (Bosch) CAN FD
        /// </summary>
        ISO_Disabled
    }
}
