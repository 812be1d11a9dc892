namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// Standard CAN bit rates in bit/s
    /// </summary>
    public enum BaudRate
    {
        B10 = 10000,
        B50 = 50000,
        B100 = 100000,
        B125 = 125000,
        B250 = 250000,
        B500 = 500000,
        B1000 = 1000000
    }
}
