/*
 * Renders a byte array as comma-separated text in the number format held by the shared environment
 * settings; anything that is not a byte array gives an empty string.
 */
using SentApi;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace MS.SENT.Gateway.MVVM.Converters
{
    public class DataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = value as byte[];
            if (data == null)
                return string.Empty;

            switch (Models.Enviroment.Current.Format)
            {
                case Format.Dec:
                    return string.Join(",", data);
                case Format.Hex:
                    // Hex digits are not padded, so bytes {5, 255} become "5,FF" while the decimal
                    // case gives "5,255".
                    return string.Join(",", data.Select(x => x.ToString("X")));
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
