/*
 * Two one-way converters that turn a bound value into a bool by comparing it with a value set on
 * the converter instance. EnumComparerConvertor compares integers and EqualsConverter compares any
 * objects; converting back throws in both.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MS.SENT.Gateway.MVVM.Converters
{
    public class EnumComparerConvertor : IValueConverter
    {
        public int EnumValue { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxes to int, so null throws; with EnumValue 2, an input of 2 gives true and 3
            // gives false.
            return (int)value == EnumValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    public class EqualsConverter : IValueConverter
    {
        public object Value { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value equality, so two boxed values or strings that are equal but separate match.
            return Equals(value, Value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
