/*
 * Serializable user settings: the selected interface, bit rate and port, the CAN ids and extended
 * flag, and the hex display preference, with the file name they are saved under.
 */
using System;

namespace SentApi
{
    [Serializable]
    public class Configuration : ConfigurationBase
    {
        private const string encryptionkey = "<ENCRYPTION_KEY>";
        public const string ConfigurationFileName = "Settings.xml";
        public int SelectedInterface { get; set; }
        public int SelectedBaudRate { get; set; }
        public string SelectedPort { get; set; }

        public uint RxID { get; set; }
        public uint TxID { get; set; }

        public bool ExtID { get; set; }

        public bool UseHex { get; set; }
        public Configuration()
        {
        }
    }
}
