/*
 * Shows a byte as two uppercase hex digits and a uint as eight, zero-padded, and parses hex text
 * back into a uint.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MS.SENT.Gateway.MVVM.Converters
{
    public class HexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case byte val:
                    // For example, 10 becomes "0A".
                    return val.ToString("X2");
                case uint val:
                    // For example, 255u becomes "000000FF".
                    return val.ToString("X8");
                default:
                    // Null and every other type, including int, show as blank.
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unparsable text yields 0 rather than an error; both are uint, the type of the bound
            // ids.
            if (uint.TryParse((string)value, System.Globalization.NumberStyles.HexNumber, culture, out uint result))
            {
                // For example, "ff" parses to 255. HexNumber rejects a "0x" prefix, so "0x1F"
                // falls through to 0.
                return result;
            }
            return 0u;
        }
    }
}
