/*
 * Shows numeric values as text in the decimal or hex format set in the shared environment, and
 * parses edited text back into a byte or ushort. Both directions read the current format at call
 * time, so a format change takes effect on the next update. Text that cannot be parsed becomes
 * zero of the target type rather than a binding error.
 */
using MS.SENT.Gateway.Models;
using SentApi;
using System;
using System.Globalization;
using System.Windows.Data;

namespace MS.SENT.Gateway.MVVM.Converters
{
    public class ValueFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            // An int -1 is shown as N/A in every format, before the format is even checked.
            if (value is int @int && @int == -1)
                return "N/A";

            switch (Models.Enviroment.Current.Format)
            {
                case Format.Dec:
                    return value.ToString();
                case Format.Hex:
                    // Hex width depends on the boxed type: byte 10 gives "A", ushort 10 gives
                    // "000A", int 10 gives "A"; any other type makes the int cast throw.
                    if (value is byte v1)
                    {
                        return v1.ToString("X");
                    }
                    else if (value is ushort v2)
                    {
                        return v2.ToString("X4");
                    }
                    else
                    {
                        return ((int)value).ToString("X", System.Globalization.CultureInfo.InvariantCulture);
                    }
                default:
                    throw new Exception(string.Format("Unsupport fomat:{0}", Models.Enviroment.Current.Format));

            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                // Every target type other than byte is parsed as ushort.
                if (targetType == typeof(byte))
                {
                    switch (Models.Enviroment.Current.Format)
                    {
                        case Format.Dec:
                            // The decimal parse rejects anything above 255, so "300" falls back to
                            // 0.
                            if (byte.TryParse(value.ToString(), out byte vv))
                            {
                                return vv;
                            }
                            else
                            {
                                // A byte 0, of the type the source expects.
                                return (byte)0;
                            }
                        case Format.Hex:
                            // The hex style accepts no "0x" prefix, so "0x1F" fails and gives 0
                            // while "1F" gives 31.
                            if (byte.TryParse(value.ToString(), NumberStyles.HexNumber, culture, out vv))
                            {
                                return vv;
                            }
                            else
                            {
                                return (byte)0;
                            }
                        default:
                            throw new Exception(string.Format("Unsupport fomat:{0}", Models.Enviroment.Current.Format));

                    }
                }
                else
                {
                    switch (Models.Enviroment.Current.Format)
                    {
                        case Format.Dec:
                            if (ushort.TryParse(value.ToString(), out ushort v))
                            {
                                return v;
                            }
                            else
                            {
                                return (ushort)0;
                            }
                        case Format.Hex:
                            // Ushort hex accepts up to "FFFF"; "10000" overflows and gives 0.
                            if (ushort.TryParse(value.ToString(), NumberStyles.HexNumber, culture, out v))
                            {
                                return v;
                            }
                            else
                            {
                                return (ushort)0;
                            }
                        default:
                            throw new Exception(string.Format("Unsupport fomat:{0}", Models.Enviroment.Current.Format));
                    }
                }
            }
            else
            {
                // Non-string input gives a boxed int 0, not a byte or ushort.
                return 0;
            }
        }
    }
}
