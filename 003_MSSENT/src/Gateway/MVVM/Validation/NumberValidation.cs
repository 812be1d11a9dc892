/*
 * Checks that a double lies in the inclusive range Min to Max, naming the broken bound in the
 * message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace MS.SENT.Gateway.MVVM.Validation
{
    public class NumberValidation : ValidationRule
    {
        public double Min { get; set; }
        public double Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The value must be a boxed double; a string or int makes the unboxing throw.
            if ((double)value < Min)
            {
                return new ValidationResult(false, string.Format("Please enter a value no smaller than {0}", Min));
            }
            else
                if ((double)value > Max)
            {
                return new ValidationResult(false, string.Format("Please enter a value no bigger than {0}", Max));
            }

            return new ValidationResult(true, null);
        }
    }
}
