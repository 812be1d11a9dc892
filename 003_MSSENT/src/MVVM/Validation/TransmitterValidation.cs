/*
 * Checks the edited fields of a transmit frame as a group, requiring each one to parse in the
 * current format to a value from 0 to 15.
 */
using MS.SENT.Gateway.Models;
using static MS.SENT.Gateway.Views.TransmitFrame;
using SentApi;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace MS.SENT.MVVM.Validation
{
	public class TransmitterValidation : ValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			var invalid = new ValidationResult(false, "Value too big! (Max decimal value: 15 / Max hexadecimal value: 0xF)");

			try
			{
				// A missing BindingGroup or item, an item that is not a FrameTemplate, or text
				// that does not parse throws and lands in the catch, giving the same too-big
				// message.
				var input = (value as BindingGroup).Items[0] as FrameTemplate;
				if (!IsWithinBounds(Transform(input.Status))) return invalid;
				if (!IsWithinBounds(Transform(input.Reserved))) return invalid;
                foreach (var nibble in input.Nibbles)
                    if (!IsWithinBounds(Transform(nibble))) return invalid;

                return ValidationResult.ValidResult;
			}
			catch
			{
				return invalid;
			}
		}

		public bool IsWithinBounds(int number)
		{
			return number >= 0 && number < 16;
		}

		public int Transform(string input)
		{
			// Hex 10 parses to 16 and fails, while decimal 10 passes.
			if (Enviroment.Current.Format == Format.Hex)
				return int.Parse(input, NumberStyles.HexNumber);
			else
				return int.Parse(input);
		}
	}
}
