namespace MS.SENT.Gateway.Models
{
    /// <summary>
    /// A message a transmitter view holds.
    /// </summary>
    public interface IMessage
    {
    }
}
