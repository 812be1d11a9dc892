namespace MS.SENT.Gateway
{
	/// <summary>
	/// Command bytes sent to or received from the gateway; channel and DAC groups repeat the same
	/// operations at different codes.
	/// </summary>
	public static class MessageID
	{
		// Config
		public const byte LoadDefConfig = 0x3E;
		public const byte SaveConfig = 0x3D;
		public const byte LoadConfig = 0x3C;

		// CAN config
		public const byte WriteCanConfig = 0x51;

		// Boot
		public const byte BootReset = 0x63;

		// Info
		public const byte ReadSwInfo = 0x5C;
		/// <summary>
		/// Read HW info; the misspelled name is part of the public API.
		/// </summary>
		public const byte RaedHwInfo = 0x5B;
		public const byte ReadSN = 0x5A;
		public const byte ReadStatus = 0x5D;
		public const byte ReadRxID =  0x54;
		public const byte WriteRxID = 0x55;
		public const byte ReadTxID = 0x56;
		public const byte WriteTxID = 0x57;

		// Error
		public const byte Error = 0xFF;

		/// <summary>
		/// Receive codes are messages the gateway sends unprompted; TxEcho reports a frame the
		/// gateway transmitted.
		/// </summary>
		public static class Channel1
		{
			// Config
			public const byte ReadConfig = 0x01;
			public const byte WriteConfig = 0x02;

			// State
			public const byte Start = 0x15;
			public const byte Stop = 0x16;

			// Transmit
			public const byte Send = 0x29;
			public const byte TransmitSlow = 0x2A;

			// Receive
			public const byte FrameReceived = 0x64;
			public const byte SlowFrameReceived = 0x65;
			public const byte ErrorReceived = 0x66;
			public const byte TxEcho = 0x6E;
		}

		public static class Channel2
		{
			// Config
			public const byte ReadConfig = 0x0B;
			public const byte WriteConfig = 0x0C;

			// State
			public const byte Start = 0x1F;
			public const byte Stop = 0x20;

			// Transmit
			public const byte Send = 0x33;
			public const byte TransmitSlow = 0x34;

			// Receive
			public const byte FrameReceived = 0xC8;
			public const byte SlowFrameReceived = 0xC9;
			public const byte ErrorReceived = 0xCA;
			public const byte TxEcho = 0xD2;
		}

		public static class DAC1
		{
			// Config
			public const byte ReadConfig = 0x46;
			public const byte WriteConfig = 0x47;
			public const byte ReadLimits = 0x48;
			public const byte WriteLimits = 0x49;
		}

		public static class DAC2
		{
			// Config
			public const byte ReadConfig = 0x4A;
			public const byte WriteConfig = 0x4B;
			public const byte ReadLimits = 0x4C;
			public const byte WriteLimits = 0x4D;
		}
	}

	/// <summary>
	/// Same codes as MessageID in enum form; the values must stay identical to the constants above.
	/// </summary>
	public enum MessageIDs
	{
		// Config

		/// <summary> Reads channel 1 config(SENT + DAC) </summary>
		Read_Config_Ch1 = 0x01,

		/// <summary> Writes channel 1 config(SENT + DAC) </summary>
		Write_Config_Ch1 = 0x02,

		/// <summary> Reads channel 2 config(SENT + DAC) </summary>
		Read_Config_Ch2 = 0x0B,

		/// <summary> Writes channel 2 config(SENT + DAC) </summary>
		Write_Config_Ch2 = 0x0C,

		Load_Config = 0x3C,

		Save_Config = 0x3D,

		/// <summary> Loads defaults, saves config </summary>
		Load_Default_Config = 0x3E,

		// Start/Stop

		/// <summary> Starts channel 1 responding </summary>
		Start_Ch1 = 0x15,

		/// <summary> Stops channel 1 responding </summary>
		Stop_Ch1 = 0x16,

		/// <summary> Starts channel 2 responding </summary>
		Start_Ch2 = 0x1F,

		/// <summary> Stops channel 2 responding </summary>
		Stop_Ch2 = 0x20,

		// Transmit

		/// <summary> Sends frame on fast channel ch1 </summary>
		Transmit_Ch1 = 0x29,

		/// <summary> Sends frame on slow channel ch1 </summary>
		Transmit_Slow_Ch1 = 0x2A,

		/// <summary> Sends frame on fast channel ch2 </summary>
		Transmit_Ch2 = 0x33,

		/// <summary> Sends frame on slow channel ch2 </summary>
		Transmit_Slow_Ch2 = 0x34,

		// Debug

		Write_CAN_Config = 0x51,

		/// <summary> Gets incomming device address </summary>
		Read_RxID = 0x54,
		Write_RxID = 0x55,

		/// <summary> Gets outgoing device address </summary>
		Read_TxID = 0x56,
		Write_TxID = 0x57,

		/// <summary> Returns serial number of the module </summary>
		Read_SN_Info = 0x5A,

		/// <summary> Returns software info of the module </summary>
		Read_SW_Info = 0x5C,

		/// <summary> Returns module status </summary>
		Read_Status = 0x5D
	}
}
