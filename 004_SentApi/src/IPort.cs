/*
 * Contract for a hardware link: connect at a bit rate, send id-tagged commands and unit queries,
 * and hand replies to DataReceived.
 */
using System;

namespace SentApi
{
    public interface IPort
    {
        event EventHandler TransmittingFailed;

        EventHandler<DataEventArgs> DataReceived { get; set; }
        
        bool IsConnected { get; }

        string PortName { get; }
        void Connect(BaudRate baudRate);

        void Disconnect();

        void StartChannel(int id);

        void Send(byte id, byte[] data);

        void ReadSN();

        void ReadHW();

        void ReadSW();

        void ReadStatus();
    }
}
