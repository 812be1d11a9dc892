using System;
using System.IO.Ports;

namespace MS.SENT.Gateway.Models
{
    /// <summary>
    /// Class for storing received packages
    /// </summary>
    public class DataEventArgs
    {
        #region properties
        /// <summary>
        /// Indentification for data packages, MessageNumber in case of PST.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Data.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Timespan that was elapsed between starting the capture and receiving the message.
        /// </summary>
        public long? TimeSpan { get; set; }

        #endregion



        /// <summary>
        /// Class for storing received packages
        /// </summary>
        /// <param name="id">ID for indentification</param>
        /// <param name="data">Data</param>
        /// <param name="timeSpan">Timespan that was elapsed between starting the capture and receiving the message. (optional, default: null)</param>
        public DataEventArgs(int id, byte[] data, long? timeSpan = null)
        {
            // The data array is stored as given, without copying. The time span stays null when no
            // capture time was supplied.
            ID = id;
            Data = data;
            TimeSpan = timeSpan;
        }
    }
}
