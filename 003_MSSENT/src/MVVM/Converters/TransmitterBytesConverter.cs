/*
 * Converts a transmitter byte to display text and back in the hex or decimal format held by
 * Enviroment.Current, and validates typed text against that same format; 255 serves as the
 * fallback value.
 */
using MS.SENT.Gateway.Models;
using SentApi;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace MS.SENT.MVVM.Converters
{
	public class TransmitterBytesConverter : ValidationRule, IValueConverter
	{
		public static TransmitterBytesConverter Instance { get; } = new TransmitterBytesConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is byte))
                throw new Exception("argument of Convert() is not a byte type object! aborting");

            byte input = (byte)value;
			// 255 always shows as FF, whatever the format.
			if (input == 0xFF)
				return "FF";

			// Hex gives no leading zero, so 10 becomes A; an unknown format yields null.
			if (Enviroment.Current.Format == Format.Hex)
				return input.ToString("X");
			else if (Enviroment.Current.Format == Format.Dec)
				return input.ToString();
			else
				return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any parse failure or unknown format returns 255, so in decimal format the text FF,
			// which is how 255 is shown, still comes back as 255.
			string input = value.ToString();
            try
            {
                if (Enviroment.Current.Format == Format.Hex)
                    return byte.Parse(input, NumberStyles.HexNumber);
                if (Enviroment.Current.Format == Format.Dec)
                    return byte.Parse(input);
            }
            catch
            {
                return (byte)255;
            }
            return (byte)255;
		}

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
			string inputString = value.ToString();
            // Only checks that the text parses as a byte in the current format, so 1F passes in
            // Hex but fails in Dec.
            if (Enviroment.Current.Format == Format.Hex)
            {
                byte dontCare;
                return (byte.TryParse(inputString, NumberStyles.HexNumber, null, out dontCare) ? ValidationResult.ValidResult : new ValidationResult(false, "Enter VALUE in hexadecimal format! ( 0-9 and A-F )"));
            }
            else if (Enviroment.Current.Format == Format.Dec)
            {
                byte dontCare;
                return (byte.TryParse(inputString, out dontCare) ? ValidationResult.ValidResult : new ValidationResult(false, "Enter VALUE in decimal format! ( 0-9 )"));
            }

            return new ValidationResult(false, "Can't validate: enviroment format not loaded yet.");
        }
    }
}
