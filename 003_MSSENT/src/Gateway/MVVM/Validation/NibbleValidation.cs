/*
 * Checks that text parses as a byte in the chosen format and lies between Min and Max inclusive.
 * The format is a static property, shared by every instance and set apart from the environment
 * format the converters read.
 */
using SentApi;
using System.Globalization;
using System.Windows.Controls;

namespace MS.SENT.Gateway.MVVM.Validation
{
    public class NibbleValidation : ValidationRule
    {
        public static SentApi.Format Format { get; set; }
        public byte Max { get; set; }
        public byte Min { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {

            switch (Format)
            {
                case SentApi.Format.Dec:
                    if (byte.TryParse((string)value, out var d))
                    {
                        if (d >= Min && d <= Max)
                        {
                            return new ValidationResult(true, null);
                        }
                    }
                    break;
                case SentApi.Format.Hex:
                    if (byte.TryParse((string)value, NumberStyles.HexNumber, cultureInfo, out var x))
                    {
                        if (x >= Min && x <= Max)
                        {
                            return new ValidationResult(true, null);
                        }
                    }
                    break;
            }
            // Unparseable text, values out of range and formats other than Dec and Hex all fail
            // with no message.
            return new ValidationResult(false, null);
        }
    }
}
