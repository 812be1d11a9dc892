/*
 * Holds one decoded reading built by SensorDefinition: its scaled value, unit, channel, timestamp
 * and frame kind.
 */
using System;

namespace MS.SENT.Gateway.Models
{
    public class SensorMessage
    {
        public bool Slow { get; set; }
        public int Channel { get; set; }
        public TimeSpan Time { get; set; }
        public string SensorName { get; set; }
        public double SensorValue { get; set; }
        public string Unit { get; set; }
    }
}
