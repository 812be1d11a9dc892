namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// CAN interface configuration for FDCAN mode
    /// </summary>
    public class CanFDInterfaceConfig : CanInterfaceConfig
    {
        /// <summary>
        /// These settings are added on top of the inherited nominal-phase timing. The data-phase
        /// baud rate and timing apply only while bit rate switching is active.
        /// </summary>
        private FDType _fdType;
        /// <summary>
        /// Gets or sets which FD type the device is running
        /// </summary>
        public FDType FDType
        {
            get { return _fdType; }
            set { _fdType = value; }
        }

        private int _dataBaud;
        /// <summary>
        /// Gets or sets the data phase baud rate
        /// </summary>
        public int DataPhaseBaudRate
        {
            get { return _dataBaud; }
            set { _dataBaud = value; }
        }

        /// <summary>
        /// These are kept separate from the inherited Tseg1, Tseg2 and SJW, which describe the
        /// nominal phase. Nothing links or checks the two sets against each other.
        /// </summary>
        private int _tseg1_FD;
        /// <summary>
        /// Gets or sets the FD TSEG1 (Time Segment 1) value
        /// </summary>
        public int Tseg1_FD
        {
            get { return _tseg1_FD; }
            set { _tseg1_FD = value; }
        }

        private int _tseg2_FD;
        /// <summary>
        /// Gets or sets the FD TSEG2 (Time Segment 2) value
        /// </summary>
        public int Tseg2_FD
        {
            get { return _tseg2_FD; }
            set { _tseg2_FD = value; }
        }

        private int _sjw_FD;
        /// <summary>
        /// Gets or sets the FD synchronization jump width
        /// </summary>
        public int SynchronizationJumpWidth_FD
        {
            get { return _sjw_FD; }
            set { _sjw_FD = value; }
        }
    }
}
