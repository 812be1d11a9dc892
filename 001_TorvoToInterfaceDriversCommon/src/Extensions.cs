namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// Extension methods for casting an InterfaceConfigBase to subclass
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Gets the configuration as a FD CAN configuration
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static CanFDInterfaceConfig AsCanFDConfig(this InterfaceConfigBase config)
        {
            // The "as" cast returns null when the config is not an FD configuration, so callers
            // must check the result.
            return config as CanFDInterfaceConfig;
        }

        /// <summary>
        /// Gets the configuration as a standard CAN configuration
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static CanInterfaceConfig AsCanConfig(this InterfaceConfigBase config)
        {
            // This also succeeds for a CanFDInterfaceConfig, because it derives from
            // CanInterfaceConfig. It returns null for other config types.
            return config as CanInterfaceConfig;
        }
    }
}
