/*
 * Defines three enums: which status or data nibble a fault concerns, the kind of error, and nibble
 * ordering.
 */
using System.ComponentModel.DataAnnotations;

namespace MS.SENT.Gateway.Models
{
    public enum SentErrorCode
    {
        /// <summary>
        /// Values start at 1, so zero matches no member.
        /// </summary>
        StatusNibble = 1,
        DataNibble0 = 2,
        DataNibble1 = 3,
        DataNibble2 = 4,
        DataNibble3 = 5,
        DataNibble4 = 6
    }

    public enum SentErrorType
    {
        /// <summary>
        /// As the first member, OK is the default value zero.
        /// </summary>
        OK,
        CRC,
        FRAMING,
        SYNC
    }


    public enum NibbleOrder
    {
        BigEndian,
        LittleEndian
    }
}
