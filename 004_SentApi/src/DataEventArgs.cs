/*
 * Carries one received message: its command id, its payload bytes and an optional timestamp in
 * milliseconds, which CAN takes from the frame.
 */
using System;

namespace SentApi
{
    public class DataEventArgs
    {
        public int ID { get; set; }
        public byte[] Data { get; set; }

        public long? TimeSpan { get; set; }

        public DataEventArgs(int id, byte[] data, long? timeSpan = null)
        {
            ID = id;
            Data = data;
            TimeSpan = timeSpan;
        }
    }
}
