/*
 * Physical link used to reach the unit: serial RS232 or CAN.
 */
using System.ComponentModel.DataAnnotations;

namespace SentApi
{
    public enum InterfaceType
    {
        RS232,
        CAN,
    }
}
