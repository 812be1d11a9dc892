namespace MS.SENT.Gateway.Models
{
    /// <summary>
    /// Byte order of a sensor value in the SENT data: Intel is received order, Motorola reversed.
    /// </summary>
    public enum Encoding
    {
        Intel,
        Motorola
    }
}
