/*
 * ANDs all values of a multi-binding: any unset input leaves the whole result unset, null counts
 * as false, and every other value must be a boxed bool.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace MS.SENT.Gateway.MVVM.Converters
{
    public class AndBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(x => x == DependencyProperty.UnsetValue))
                return DependencyProperty.UnsetValue;

            bool result = true;
            foreach (var item in values)
            {
                // Once result is false the cast is skipped, so {false, "x"} gives false without an
                // exception.
                result = result && (item != null ? (bool)item : false);
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
