/*
 * Saved application settings: interface, baud rate, port, receive and transmit identifiers and the
 * hex flag, deep-copied through ConfigurationBase.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace MS.SENT.Gateway
{
    [Serializable]
    public class Configuration : ConfigurationBase
    {
        /// <summary>
        /// A const is not serialized along with the settings.
        /// </summary>
        public const string ConfigurationFileName = "Settings.xml";

        public int SelectedInterface { get; set; }

        public int SelectedBaudRate { get; set; }

        public string SelectedPort { get; set; }

        public uint RxID { get; set; }

        public uint TxID { get; set; }

        public bool ExtID { get; set; }

        public bool UseHex { get; set; }
    }
}
