/*
 * Error kind for a frame; 0 is OK.
 */
namespace SentApi
{
    public enum SentErrorType
    {
        OK = 0,
        CRC = 1,
        FRAMING = 2,
        SYNC = 3
    }
}
