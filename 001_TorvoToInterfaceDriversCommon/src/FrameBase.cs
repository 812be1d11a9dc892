using System;

namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// Frame base class
    /// </summary>
    public class FrameBase
    {
        private byte[] _data;
        private int _id;
        private TimeSpan _time;
        private bool _isError;

        /// <summary>
        /// Gets or sets the identifier or name that identifies this message
        /// </summary>
        public int Identifier
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or sets the time of receipt or transmission
        /// </summary>
        public TimeSpan Timestamp
        {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>
        /// Gets or sets the frame length
        /// </summary>
        public int FrameLength
        {
            // The getter throws if Data is null. Frames built with a null payload cannot report a
            // length.
            get { return _data.Length; }
            // Setting the length replaces the payload with a new zero-filled array and discards
            // the previous bytes. A negative value throws.
            set { _data = new byte[value]; }
        }

        /// <summary>
        /// Gets or sets whether this is an error frame
        /// </summary>
        public bool IsErrorFrame
        {
            get { return _isError; }
            set { _isError = value; }
        }

        /// <summary>
        /// Gets or sets the Data payload of this message
        /// </summary>
        public byte[] Data
        {
            // The array is returned by reference, so callers can change the frame's bytes in
            // place.
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// Base constructor for frames of all types
        /// </summary>
        /// <param name="time"></param>
        public FrameBase(long time)
        {
            // One TimeSpan tick is 100 ns, so multiplying by 10 treats time as microseconds. For
            // example, 1500 becomes 15000 ticks, which is 1.5 ms. The multiplication is unchecked
            // by default, so huge values wrap.
            this.Timestamp = TimeSpan.FromTicks(time * 10);
        }

        /// <summary>
        /// Gets the string value of the object
        /// </summary>
        /// <returns>A string representation of the frame</returns>
        public override string ToString()
        {
            // The identifier is printed in decimal, not hex.
            return String.Format("ID: {0} Data: {1}", this.Identifier, String.Join(" ", this.Data));
        }
    }
}
