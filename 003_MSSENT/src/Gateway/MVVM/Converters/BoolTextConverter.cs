/*
 * Maps a boolean binding to one of two configurable strings, `True` or `False`, for display. With
 * several bindings it uses the OR of their values. Converting back is not supported in either
 * form.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MS.SENT.Gateway.MVVM.Converters
{
    public class BoolTextConverter : IValueConverter, IMultiValueConverter
    {
        public string True { get; set; }
        public string False { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value counts as false. A non-null value that is not a bool makes the cast
            // throw.
            return value != null && (bool)value ? True : False;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool value = false;
            // Each element is cast to bool. An empty array gives the `False` text, and {false,
            // true} gives the `True` text.
            foreach (bool b in values)
            {
                value |= b;
            }
            return value ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
