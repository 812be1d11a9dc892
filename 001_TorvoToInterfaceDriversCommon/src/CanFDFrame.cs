using System;

namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// CAN frame that supports Flexible Data (FD) communication
    /// </summary>
    public class CanFDFrame : FrameBase
    {
        /// <summary>
        /// The timestamp is converted by the base constructor. The payload array is stored as
        /// given, not copied, so later changes by the caller show up in this frame.
        /// </summary>
        public CanFDFrame(int id, byte[] data, long time, int flags) : base(time)
        {
            this.Identifier = id;
            this.Data = data;
        }

        private bool _isExtended;
        /// <summary>
        /// Gets a flag indicating whether or not the message has an extended identifier
        /// </summary>
        public bool IsExtended
        {
            get { return _isExtended; }
            set { _isExtended = value; }
        }

        private bool _brs;
        /// <summary>
        /// Bit Rate Switch
        /// </summary>
        public bool BitRateSwitch
        {
            get { return _brs; }
            set { _brs = value; }
        }

        private bool _esi;
        /// <summary>
        /// Error State Indication
        /// </summary>
        public bool IsErrorPassive
        {
            get { return _esi; }
            set { _esi = value; }
        }

        /// <summary>
        /// Flag indicating that this is a FD Frame.
        /// </summary>
        public bool IsFd
        {
            // This is always true, so code holding either frame type can branch on it without a
            // type check.
            get { return true; }
        }

        /// <summary>
        /// The data bytes appear before the length, and String.Join throws if Data is null.
        /// </summary>
        public override string ToString()
        {
            return String.Format("ID: {0} {2} Len: {1} Time: {3} Extended: {4} Err: {5}", this.Identifier, this.FrameLength, String.Join(" ", this.Data), this.Timestamp, this.IsExtended, this.IsErrorFrame);
        }
    }
}
