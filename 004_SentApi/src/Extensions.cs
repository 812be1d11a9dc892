/*
 * Stateless helpers used across the API. They read attributes off enum members, for UI lists and
 * for the baud-rate text RS232 parses. They test bits and slice arrays for frame parsing, and copy
 * settings between live channel objects and their ChannelConfiguration holders. They also convert
 * single bytes between decimal and hex text and empty a BlockingCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Collections.Concurrent;

namespace SentApi
{
    public static class Extensions
    {
        /// <summary>
        ///     A generic extension method that aids in reflecting 
        ///     and retrieving any attribute that is applied to an `Enum`.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum value) where T : Attribute
        {
            var type = value.GetType();
            // ToString gives the member name only for a defined value; a value that names no
            // member finds nothing, and indexing memInfo[0] then throws IndexOutOfRangeException.
            var memInfo = type.GetMember(value.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            // Only the first matching attribute is returned, and null when the member has none.
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }

        public static ObservableCollection<KeyValuePair<string, Enum>> GetNamesValues(Type type)
        {
            if (!type.IsEnum)
                throw new InvalidOperationException();

            var list = new ObservableCollection<KeyValuePair<string, Enum>>();

            // GetFields also returns the public instance field value__ that backs every enum; the
            // IsLiteral test below keeps only the named constants.
            var fields = type.GetFields();

            foreach (var item in fields)
            {
                var atr = Attribute.GetCustomAttribute(item, typeof(DisplayAttribute)) as DisplayAttribute;

                if (item.IsLiteral)
                {
                    var enumValue = item.GetValue(null);
                    // The Display Name is the label when present, else the member name:
                    // BaudRate.CAN_500K gives ("500K", CAN_500K), while InterfaceType.RS232 gives
                    // ("RS232", RS232).
                    var value = atr?.Name ?? enumValue.ToString();
                    list.Add(new KeyValuePair<string, Enum>(value, (Enum)enumValue));
                }
            }

            return list;
        }

        public static bool GetBit(this byte b, byte bit)
        {
            // Bit 0 is the least significant, so GetBit(0x05, 2) tests 1 << 2 = 4 against 5 and
            // returns true.
            return ((1 << bit) & b) != 0;
        }

        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            // Array.Copy throws ArgumentException when index + length exceeds data.Length.
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        public static ChannelConfiguration.ChannelProperties GetProperties(this Channel channel)
        {
            return new ChannelConfiguration.ChannelProperties(channel);
        }

        public static void SetProperties(this Channel channel, ChannelConfiguration.ChannelProperties properties)
        {
            // Settings are copied one by one, so a setting added to ChannelProperties reaches the
            // channel only if it is also copied here.
            channel.AutoStart = properties.AutoStart;
            channel.CrcMode = properties.CrcMode;
            channel.Direction = properties.Direction;
            channel.FwEchoMode = properties.FwEchoMode;
            channel.NibbleCount = properties.NibbleCount;
            channel.PulsePause = properties.PulsePause;
            channel.PulsePauseFramePeriod = properties.PulsePauseFramePeriod;
            channel.SlowChannelMode = properties.SlowChannelMode;
            channel.SPCEnabled = properties.SPCEnabled;
            // Both store UnitTime as decimal, so its fraction is kept.
            channel.UnitTime = (decimal)properties.UnitTime;
            channel.SlowChannelTxCrcFault = properties.SlowChannelTxCrcFault;
            channel.SwapFastDataNibbles = properties.SwapFastDataNibbles;
        }

        public static ChannelConfiguration.AnalogueChannelProperties GetProperties(this AnalogueChannel self)
        {
            return new ChannelConfiguration.AnalogueChannelProperties(self);

        }

        public static void SetProperties(this AnalogueChannel self, ChannelConfiguration.AnalogueChannelProperties props)
        {
            self.MaxOut = props.MaxOut;
            self.MinOut = props.MinOut;
            self.BitLength = props.BitLength;
            self.StartBit = props.StartBit;
            self.Multiplier = props.VoltageMultiplier;
            self.Offset = props.VoltageOffset;
            // The numeric id is cast straight to BoundChannel: 0 disables the DAC and 1 or 2 binds
            // it to SENT 1 or SENT 2.
            self.ChannelID = (BoundChannel)props.ChannelId;
            self.NibbleOrder = props.NibbleOrder;
        }

        public static string ConvertFromHex(this string str)
        {
            // Hex text becomes decimal text, e.g. "1F" gives "31"; text that is not a byte-sized
            // hex number, such as "100" or "1G", gives "0".
            if (byte.TryParse(str,
                System.Globalization.NumberStyles.HexNumber,
                System.Globalization.CultureInfo.CurrentCulture,
                out byte hex))
            {
                return hex.ToString();
            }
            return "0";
        }

        public static string ConvertToHex(this string str)
        {
            // Reverse of ConvertFromHex: "31" gives "1F", in upper case with no padding (5 gives
            // "5"); values outside 0-255 give "0".
            if (byte.TryParse(str, out byte dec))
            {
                return dec.ToString("X");
            }
            return "0";
        }

        public static void Clear<T>(this BlockingCollection<T> self)
        {
            if (self == null)
                return;

            // BlockingCollection has no Clear of its own, so items are taken one at a time; a
            // producer adding at the same moment can keep the loop going.
            while (self.Count > 0)
            {
                self.TryTake(out T _);
            }
        }
    }
}
