namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// A bus interface channel: open, connect, send and receive frames, disconnect and close
    /// </summary>
    public interface IInterface
    {
        /// <summary>
        /// Raised for every frame received while connected
        /// </summary>
        event FrameReceivedDelegate FrameReceived;

        string Name { get; }

        bool IsOpen { get; }

        bool IsConnected { get; }

        InterfaceConfigBase Configuration { get; set; }

        InterfaceResult Open();

        InterfaceResult Connect();

        InterfaceResult Disconnect();

        InterfaceResult Close();

        InterfaceResult TransmitFrame(FrameBase frame, bool ignoreWriteSync = false);
    }
}
