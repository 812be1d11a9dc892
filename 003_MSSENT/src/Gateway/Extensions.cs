/*
 * Shared helpers for the gateway. They read enum metadata for display lists, test bits, slice
 * arrays and convert byte values between decimal and hex strings. They also copy channel settings
 * between the model objects and the serializable ChannelConfiguration property classes, in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using DevExpress.Xpf.Grid;
using MS.SENT.Gateway.Models;

namespace MS.SENT.Gateway
{
    public static class Extensions
    {
        /// <summary>
        /// Looks up the enum member whose name is value.ToString() and returns its first attribute
        /// of type T, or null if it has none. The value must be a named member, or indexing the
        /// empty member array throws.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum value) where T : Attribute
        {
            var attribs = value.GetType().GetMember(value.ToString())[0].GetCustomAttributes(typeof(T), false);
            return attribs.Length > 0 ? (T) attribs[0] : null;
        }

        /// <summary>
        /// Throws for a non-enum type. The check on IsLiteral skips the enum's instance value
        /// field, so only declared members are listed. Each one is labelled with its Display name
        /// if it has one, or else with its own name.
        /// </summary>
        public static ObservableCollection<KeyValuePair<string, Enum>> GetNamesValues(Type type)
        {
            if (!type.IsEnum) throw new InvalidOperationException();
            var all = new ObservableCollection<KeyValuePair<string, Enum>>();
            foreach (var field in type.GetFields())
            {
                var attribute = (Attribute.GetCustomAttribute(field, typeof(DisplayAttribute))) as DisplayAttribute;
                if (!field.IsLiteral) continue;
                var enumValue = field.GetValue(null);
                var name = attribute != null ? attribute.Name : enumValue.ToString();
                all.Add(new KeyValuePair<string, Enum>(name, (Enum)enumValue));
            }
            return all;
        }

        /// <summary>
        /// Shift binds tighter than &amp;, so this tests b &amp; (1 &lt;&lt; bit). For example, b =
        /// 0x05 gives true for bit 2 and false for bit 1.
        /// </summary>
        public static bool GetBit(this byte b, byte bit)
        {
            return (b & 1 << bit) != 0;
        }

        /// <summary>
        /// Copies length elements starting at index. For example, {1,2,3,4} with index 1 and length
        /// 2 gives {2,3}. A range past the end makes Array.Copy throw.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            var result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        public static ChannelConfiguration.ChannelProperties GetProperties(this Channel channel)
        {
            return new ChannelConfiguration.ChannelProperties(channel);
        }

        public static void SetProperties(this Channel channel, ChannelConfiguration.ChannelProperties properties)
        {
            channel.AutoStart = properties.AutoStart;
            channel.CrcMode = properties.CrcMode;
            channel.Direction = properties.Direction;
            channel.FwEchoMode = properties.FwEchoMode;
            channel.NibbleCount = properties.NibbleCount;
            channel.PulsePause = properties.PulsePause;
            channel.PulsePauseFramePeriod = properties.PulsePauseFramePeriod;
            channel.SlowChannelMode = properties.SlowChannelMode;
            channel.SPCEnabled = properties.SPCEnabled;
            channel.UnitTime = properties.UnitTime;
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

            self.ChannelID = (BoundChannel)props.ChannelId;
        }

        /// <summary>
        /// Reads a hex string as a byte and returns it in decimal, so "1F" gives "31". Anything
        /// over FF, such as "100", gives "Invalid".
        /// </summary>
        public static string ConvertFromHex(this string str)
        {
            if (byte.TryParse(str, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out byte value))
            {
                return value.ToString();
            }
            return "Invalid";
        }

        /// <summary>
        /// Reads a decimal byte and returns two upper-case hex digits, so "10" gives "0A" and "256"
        /// gives "Invalid".
        /// </summary>
        public static string ConvertToHex(this string str)
        {
            if (byte.TryParse(str, out byte value))
            {
                return value.ToString("X2");
            }
            return "Invalid";
        }

        public static void Remove(this DataControlBase dataBase)
        {

        }
    }
}
