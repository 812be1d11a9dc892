/*
 * ORs several bound booleans and builds a new BitmapImage from the `True` or `False` path, which
 * may be relative or absolute. A new image is created on every conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace MS.SENT.Gateway.MVVM.Converters
{
    public class BoolToImageConverter : IMultiValueConverter
    {
        public string True { get; set; }
        public string False { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool value = false;
            // Every value must be a bool, because the foreach cast throws on anything else. No
            // values leaves the result false.
            foreach (bool b in values)
            {
                value |= b;
            }
            if (value)
                return new BitmapImage(new Uri(this.True, UriKind.RelativeOrAbsolute));
            else
                return new BitmapImage(new Uri(this.False, UriKind.RelativeOrAbsolute));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
