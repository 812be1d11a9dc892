namespace TorvoTo.InterfaceDrivers.Common
{
    /// <summary>
    /// Result of an interface operation. Success, Okay and NOERROR are the same value.
    /// </summary>
    public enum InterfaceResult
    {
        Success = 0,
        Okay = Success,
        NOERROR = Success,
        Timeout,
        Error,
        CANCHANNELERROR,
        CANINTERFACEALREADYCONNECTED,
        CANINTERFACENOTOPEN,
        CANINTERFACENOTCONNECTED,
        CANNOTOPENERROR
    }
}
