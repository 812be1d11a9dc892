using SentApi;
using System;
using System.Globalization;
using System.Windows.Data;

namespace MS.SENT.Gateway.MVVM.Converters
{
    class MultiplexMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Enables the controls for every slow-channel mode except FastOnly. The cast requires
            // a boxed SlowChannelMode.
            if ((SlowChannelMode)value == SlowChannelMode.FastOnly)
                return false;
            else
                return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
