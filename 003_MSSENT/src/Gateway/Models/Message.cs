/*
 * Holds a channel, a status byte and a six-byte data buffer, with changes to Channel and Status
 * announced through OnPropertyChanged.
 */
namespace MS.SENT.Gateway.Models
{
    using MVVM;

    public class Message : ModelBase, IMessage
    {
        private Channel _channel;
        public Channel Channel
        {
            get => _channel;
            set => OnPropertyChanged(ref _channel, value, nameof(Channel));
        }

        private byte _status;
        public byte Status
        {
            get => _status;
            set => OnPropertyChanged(ref _status, value, nameof(Status));
        }

        /// <summary>
        /// Data returns this same array, so callers read and fill it in place.
        /// </summary>
        private byte[] _data = new byte[6];
        public byte[] Data => _data;

        public byte[] GetBytes()
        {
            return null;
        }
    }
}
