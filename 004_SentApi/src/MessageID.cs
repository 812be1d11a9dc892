/*
 * Command and report ids of the unit protocol, grouped by target. Each SENT channel has its own
 * ids for config, start/stop, transmit and received-frame reports; each DAC has config and limit
 * ids, and unit-wide commands sit at the top level. Send puts one of these in a frame's id byte.
 * RS232 stops the response timer whose id matches the reply's id.
 */
namespace SentApi
{
    public static class MessageID
    {
        /// <summary>
        /// The ids from 0x64 upward are reports the unit sends rather than commands.
        /// </summary>
        public static class Channel1
        {
            public const byte ReadConfig = 0x01;
            public const byte WriteConfig = 0x02;
            public const byte Start = 0x15;
            public const byte Stop = 0x16;

            public const byte TransmitFast = 0x29;
            public const byte TransmitSlow = 0x2A;
            public const byte TransmitSlowMultiplex = 0x2B;

            public const byte FrameReceived = 0x64;
            public const byte SlowFrameReceived = 0x65;
            public const byte ErrorReceived = 0x66;
            public const byte SlowErrorReceived = 0x67;
            public const byte TxEcho = 0x6E;
            public const byte WriteCounterConfig = 0x2c;
        }
        /// <summary>
        /// Channel 2 command ids are 10 above channel 1's (0x15 becomes 0x1F), and its report ids
        /// 0x64 above (0x64 becomes 0xC8).
        /// </summary>
        public static class Channel2
        {
            public const byte Stop = 0x20;
            public const byte ReadConfig = 0x0B;
            public const byte WriteConfig = 0x0C;
            public const byte Start = 0x1f;
            public const byte TransmitFast = 0x33;
            public const byte TransmitSlow = 0x34;
            public const byte TransmitSlowMultiplex = 0x35;

            public const byte FrameReceived = 0xC8;
            public const byte SlowFrameReceived = 0xC9;
            public const byte ErrorReceived = 0xCA;
            public const byte SlowErrorReceived = 0xCB;
            public const byte TxEcho = 0xD2;
            public const byte WriteCounterConfig = 0x36;

        }

        /// <summary>
        /// The DAC1 and DAC2 ids match the eMI ACH1 and ACH2 config and limit names in MessageIDs.
        /// </summary>
        public static class DAC1
        {
            public const byte ReadConfig = 0x46;
            public const byte WriteConfig = 0x47;
            public const byte ReadLimits = 0x48;
            public const byte WriteLimits = 0x49;
        }

        public static class DAC2
        {
            public const byte ReadConfig = 0x4A;
            public const byte WriteConfig = 0x4B;
            public const byte ReadLimits = 0x4C;
            public const byte WriteLimits = 0x4D;
        }

        public const byte LoadDefConfig = 0x3E;
        public const byte SaveConfig = 0x3D;
        public const byte LoadConfig = 0x3C;
        /// <summary>
        /// RS232.SetBaudRate sends this with the BaudRate value as its single data byte.
        /// </summary>
        public const byte WriteSerialLineBaudrate = 0x41;
        public const byte BootReset = 0x63;
        public const byte ReadSwInfo = 0x5C;
        public const byte ReadHwInfo = 0x5B;
        public const byte Error = 0xFF;
        public const byte ReadSN = 0x5A;
        public const byte ReadStatus = 0x5D;
        public const byte ReadRxID = 0x54;
        public const byte ReadTxID = 0x56;
        public const byte WriteRxID = 0x55;
        public const byte WriteTxID = 0x57;
        public const byte ReadCanConfig = 0x50;
        public const byte WriteCanConfig = 0x51;
        public const byte WriteSent1TxCanId = 0x52;
        public const byte WriteSent2TxCanId = 0x53;
    }
}
