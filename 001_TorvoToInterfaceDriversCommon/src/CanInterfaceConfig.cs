namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// Configuration base class for a CAN Interface
    /// </summary>
    public class CanInterfaceConfig : InterfaceConfigBase
    {
        /// <summary>
        /// Values are stored without range checking. The ranges in the comments are not enforced
        /// here.
        /// </summary>
        private int _tseg1;
        /// <summary>
        /// Gets or sets the Tseg1 (Time Segment 1) value of a CAN interface. Range (0-255)
        /// </summary>
        public int Tseg1
        {
            get { return _tseg1; }
            set { _tseg1 = value; }
        }

        private int _tseg2;
        /// <summary>
        /// Gets or sets the Tseg2 (Time Segment 2) value of a CAN interface. Range(0-255)
        /// </summary>
        public int Tseg2
        {
            get { return _tseg2; }
            set { _tseg2 = value; }
        }

        /// <summary>
        /// SampleCount and NoSamp are separate fields. Setting one does not change the other.
        /// </summary>
        private int _sampleCount;
        /// <summary>
        /// Gets or sets the number of samples per bit for a CAN interface. Range (1-3+)
        /// </summary>
        public int SampleCount
        {
            get { return _sampleCount; }
            set { _sampleCount = value; }
        }

        private int _sjw;
        /// <summary>
        /// Gets or sets the Sync Jump Width of a CAN interface. Range (0-255)
        /// </summary>
        public int SynchronizationJumpWidth
        {
            get { return _sjw; }
            set { _sjw = value; }
        }

        /// <summary>
        /// The timeouts default to 0 because nothing initialises them. Any meaning given to 0 is
        /// left to the driver that reads them.
        /// </summary>
        private long _readTimeout;
        /// <summary>
        /// Gets or sets the read timeout in ms
        /// </summary>
        public long ReadTimeout
        {
            get { return _readTimeout; }
            set { _readTimeout = value; }
        }

        private long _writeTimeout;
        /// <summary>
        /// Gets or sets the write timeout in ms
        /// </summary>
        public long WriteTimeout
        {
            get { return _writeTimeout; }
            set { _writeTimeout = value; }
        }

        /// <summary>
        /// TxEcho and the timing values all default to false or 0 until set.
        /// </summary>
        private bool _txEcho;
        /// <summary>
        /// Gets or sets a flag indicating whether or not to enable TxEcho
        /// </summary>
        public bool TxEcho
        {
            get { return _txEcho; }
            set { _txEcho = value; }
        }

        private int _numSamp;
        /// <summary>
        /// Gets or sets the number of samples per bit
        /// </summary>
        public int NoSamp
        {
            get { return _numSamp; }
            set { _numSamp = value; }
        }
    }
}
