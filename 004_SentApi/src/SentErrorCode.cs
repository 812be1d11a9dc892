/*
 * Codes 1-6 for the status nibble or data nibbles 0-4.
 */
namespace SentApi
{
    public enum SentErrorCode
    {
        StatusNibble = 1,
        DataNibble0 = 2,
        DataNibble1 = 3,
        DataNibble2 = 4,
        DataNibble3 = 5,
        DataNibble4 = 6
    }
}
