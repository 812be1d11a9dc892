namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// Configuration base class for an interface
    /// </summary>
    public class InterfaceConfigBase
    {
        public InterfaceConfigBase()
        {
            // The default is 500 kbit/s. Silent mode defaults to false.
            this._baudRate = (int)Common.BaudRate.B500;
        }

        private int _baudRate;
        /// <summary>
        /// Gets or sets the baud rate of an interface
        /// </summary>
        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        private bool _silentMode;
        /// <summary>
        /// Gets or sets a flag value indicating whether or not to enable silent mode
        /// </summary>
        public bool SilentMode
        {
            get { return _silentMode; }
            set { _silentMode = value; }
        }
    }
}
