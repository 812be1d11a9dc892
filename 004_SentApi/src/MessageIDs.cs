namespace SentApi
{
    /// <summary>
    /// Matches the values in MessageID; keep both in step.
    /// </summary>
    public enum MessageIDs
    {
        Read_Config_Ch1 = 0x01,
        Write_Config_Ch1 = 0x02,

        Read_Config_Ch2 = 0x0B,
        Write_Config_Ch2 = 0x0C,

        Start_Ch1 = 0x15,
        Stop_Ch1 = 0x16,

        Start_Ch2 = 0x1f,
        Stop_Ch2 = 0x20,

        Transmit_Ch1 = 0x29,
        Transmit_Slow_Ch1 = 0x2A,

        Transmit_Ch2 = 0x33,
        Transmit_Slow_Ch2 = 0x34,

        Load_Config = 0x3c,
        Save_Config = 0x3d,
        Load_Default_Config = 0x3e,

        Write_CAN_Config = 0x51,

        Write_SENT1_TxCanId = 0x52,
        Write_SENT2_TxCanId = 0x53,

        Read_RxID = 0x54,
        Write_RxID = 0x55,

        Read_TxID = 0x56,

        Write_TxID = 0x57,


        Read_SN_Info = 0x5A,
        Read_HW_Info = 0x5B,
        Read_SW_Info = 0x5C,
        Read_Status = 0x5D
       
    }
}
