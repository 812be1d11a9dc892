/*
 * The protocol ids of MessageID again, as one enum that RS232's unit queries cast to byte. Many
 * members share a value, so turning a number back into a name (ToString, GetNamesValues) may give
 * any alias of it.
 */
namespace SentApi
{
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

        /// <summary>
        /// These equal MessageID.LoadConfig, SaveConfig and LoadDefConfig.
        /// </summary>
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


        /// <summary>
        /// RS232's ReadSN, ReadHW, ReadSW and ReadStatus send these four with an empty payload.
        /// </summary>
        Read_SN_Info = 0x5A,
        Read_HW_Info = 0x5B,
        Read_SW_Info = 0x5C,
        Read_Status = 0x5D,

        // Names the Gateway program uses. A reply carries the id of its request, so each
        // eMI_ACK_X equals eMI_X.
        eMI_GET_ACH1_CFG = Read_Config_Ch1,
        eMI_ACK_GET_ACH1_CFG = eMI_GET_ACH1_CFG,
        eMI_SET_ACH1_CFG = Write_Config_Ch1,
        eMI_GET_ACH2_CFG = Read_Config_Ch2,
        eMI_ACK_GET_ACH2_CFG = eMI_GET_ACH2_CFG,
        eMI_SET_ACH2_CFG = Write_Config_Ch2,

        eMI_SET_START = Start_Ch1,
        eMI_ACK_START_CH1_FRAMES = eMI_SET_START,
        eMI_SET_STOP = Stop_Ch1,
        eMI_ACK_STOP_CH1_FRAMES = eMI_SET_STOP,
        eMI_SET_START_ALT = Start_Ch2,
        eMI_ACK_START_CH2_FRAMES = eMI_SET_START_ALT,
        eMI_SET_STOP_ALT = Stop_Ch2,
        eMI_ACK_STOP_CH2_FRAMES = eMI_SET_STOP_ALT,

        eMI_SET_NEXT_CH1_FRAME = Transmit_Ch1,
        eMI_SET_NEXT_CH1_SLOW = Transmit_Slow_Ch1,
        eMI_SET_NEXT_CH2_FRAME = Transmit_Ch2,
        eMI_SET_NEXT_CH2_SLOW = Transmit_Slow_Ch2,

        eMI_SET_SAVE_CONFIG = Save_Config,
        eMI_ACK_SET_SAVE_CONFIG = eMI_SET_SAVE_CONFIG,
        /// <summary>
        /// This has the value 0x3E, the same as Load_Default_Config.
        /// </summary>
        eMI_SET_MESSAGE_LOSS = 0x3E,
        eMI_ACK_MESSAGE_LOSS = eMI_SET_MESSAGE_LOSS,

        /// <summary>
        /// 0x46-0x4D are the same bytes as MessageID.DAC1 and DAC2.
        /// </summary>
        eMI_GET_ACH1_CONFIG = 0x46,
        eMI_ACK_GET_ACH1_CONFIG = eMI_GET_ACH1_CONFIG,
        eMI_ACK_SET_ACH1_CONFIG = 0x47,
        eMI_GET_ACH1_LIMITS = 0x48,
        eMI_ACK_GET_ACH1_LIMITS = eMI_GET_ACH1_LIMITS,
        eMI_ACK_SET_ACH1_OTP_LIMITS = 0x49,
        eMI_GET_ACH2_CONFIG = 0x4A,
        eMI_ACK_GET_ACH2_CONFIG = eMI_GET_ACH2_CONFIG,
        eMI_ACK_SET_ACH2_CONFIG = 0x4B,
        eMI_GET_ACH2_LIMITS = 0x4C,
        eMI_ACK_GET_ACH2_LIMITS = eMI_GET_ACH2_LIMITS,
        eMI_ACK_SET_ACH2_OTP_LIMITS = 0x4D,

        /// <summary>
        /// 0x50 is MessageID.ReadCanConfig, and its SET alias is Write_CAN_Config.
        /// </summary>
        eMI_GET_BAUDRATE = 0x50,
        eMI_ACK_GET_BAUDRATE = eMI_GET_BAUDRATE,
        eMI_SET_BAUDRATE = Write_CAN_Config,
        eMI_ACK_SET_BAUDRATE = eMI_SET_BAUDRATE,
        /// <summary>
        /// These ACK names share the bytes of Write_SENT1_TxCanId and Write_SENT2_TxCanId.
        /// </summary>
        eMI_ACK_GET_CAN_SENT1_ALT = Write_SENT1_TxCanId,
        eMI_ACK_GET_CAN_SENT2_ALT = Write_SENT2_TxCanId,
        eMI_GET_CAN_ID = Read_RxID,
        eMI_ACK_GET_CAN_ID = eMI_GET_CAN_ID,
        eMI_SET_CAN_ID = Write_RxID,
        eMI_ACK_SET_CAN_ID = eMI_SET_CAN_ID,
        eMI_GET_CAN_ID_ALT = Read_TxID,
        eMI_ACK_GET_CAN_ID_ALT = eMI_GET_CAN_ID_ALT,
        eMI_SET_CAN_ID_ALT = Write_TxID,
        eMI_ACK_SET_CAN_ID_ALT = eMI_SET_CAN_ID_ALT,

        eMI_GET_SERNUM = Read_SN_Info,
        eMI_ACK_GET_SERNUM = eMI_GET_SERNUM,
        /// <summary>
        /// This has no GET partner here and shares the byte of Read_HW_Info.
        /// </summary>
        eMI_ACK_GET_VERSION = Read_HW_Info,
        eMI_GET_SW_VER = Read_SW_Info,
        eMI_ACK_GET_SW_VER = eMI_GET_SW_VER,
        eMI_GET_STATUS = Read_Status,
        eMI_ACK_GET_STATUS = eMI_GET_STATUS,

        // Reports from the box: channel 1 from 0x64, channel 2 from 0xC8.
        eMI_IND_NEXT_CH1_FRAME = 0x64,
        eMI_ACK_SLOW_CH_VALUE = 0x65,
        eMI_IND_TIMEOUT = 0x66,
        eMI_IND_SLOW_TIMEOUT = 0x67,
        /// <summary>
        /// The _ALT frame ids equal MessageID's TxEcho for channel 1 and channel 2.
        /// </summary>
        eMI_IND_NEXT_CH1_FRAME_ALT = 0x6E,
        eMI_IND_NEXT_CH2_FRAME = 0xC8,
        eMI_ACK_SLOW_CH_VALUE_ALT = 0xC9,
        eMI_IND_TIMEOUT2 = 0xCA,
        eMI_IND_SLOW_TIMEOUT2 = 0xCB,
        eMI_IND_NEXT_CH2_FRAME_ALT = 0xD2,

        // The code gives no value for these: free bytes that clash with no other id.
        eMI_GET_NEXT = 0xE0,
        eMI_GET_NEXT_ALT = 0xE1,
        eMI_SET_NOTIFY_CONFIG_CHANGE = 0xE2,
        eMI_ACK_NOTIFY_CONFIG_CHANGE = eMI_SET_NOTIFY_CONFIG_CHANGE,
        eMI_ACK_GET_USED_API = 0xE3,
        eMI_ACK_GET_BUILD_INFO = 0xE4,
        eMI_ACK_START_NEXT_CH1_FRAME = 0xE5,
        eMI_ACK_START_NEXT_CH2_FRAME = 0xE6
    }
}
