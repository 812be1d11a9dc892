namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// Raised by an interface's receive thread for every frame it reads
    /// </summary>
    /// <param name="frame">The received frame</param>
    public delegate void FrameReceivedDelegate(FrameBase frame);
}
