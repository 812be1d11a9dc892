/*
 * Inverts a bound bool in one direction only; the value must be a boxed bool, since null or
 * another type makes the cast throw, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MS.SENT.Gateway.MVVM.Converters
{
    class BoolNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
