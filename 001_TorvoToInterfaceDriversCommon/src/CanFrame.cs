using System;

namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// CAN Frame class
    /// </summary>
    public class CanFrame : FrameBase
    {
        /// <summary>
        /// Creates a new CAN message object
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <param name="data">Data</param>
        /// <param name="time">Timestamp</param>
        /// <param name="flags">Flags</param>
        public CanFrame(int id, byte[] data, long time, int flags) : base(time)
        {
            // The flags argument is not applied to IsRemote or IsExtended. Those flags stay false
            // unless they are set afterwards.
            this.Identifier = id;
            this.Data = data;
        }

        private bool _isRtr;
        /// <summary>
        /// Gets a flag indicating whether this is a remote frame or not
        /// </summary>
        public bool IsRemote
        {
            get { return _isRtr; }
            set { _isRtr = value; }
        }

        private bool _isExt;
        /// <summary>
        /// Gets a flag indicating whether or not the message has an extended identifier
        /// </summary>
        public bool IsExtended
        {
            get { return _isExt; }
            set { _isExt = value; }
        }

        /// <summary>
        /// String.Join over a byte array prints decimal values, for example "1 255". It throws if
        /// Data is null.
        /// </summary>
        public override string ToString()
        {
            return String.Format("ID: {0} {2} Len: {1} Time: {3} Remote: {4} Extended: {5} Err: {6}", this.Identifier, this.FrameLength, String.Join(" ", this.Data), this.Timestamp, this.IsRemote, this.IsExtended, this.IsErrorFrame);
        }
    }
}
