/*
 * Validates multiplex message settings in two ways: given a binding group it checks a whole
 * MultiplexMessage's ID and data limits, and given a single value it parses text in the
 * environment format and checks it against Min and Max. The static IsEnhanced flag is shared by
 * every instance and, together with the message's own EnhancedConfig, selects the enhanced limits.
 * BindableProperty wraps one value in a dependency property so it can serve as a binding target.
 */
using MS.SENT.Gateway.Models;
using SentApi;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace MS.SENT.Gateway.MVVM.Validation
{
    public class ValueFormatValidation : ValidationRule
    {
        public ushort Min { get; set; }
        public ushort Max { get; set; }
        public static bool IsEnhanced;

        public ValueFormatValidation()
        {
            Min = 0;
            // The default range fits a byte: 0 to 255.
            Max = 255;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            BindingGroup bindingGroup = value as BindingGroup;
            if (bindingGroup != null)
            {
                // A first item that is not a MultiplexMessage leaves message null and the check
                // below throws.
                var message = bindingGroup.Items[0] as MultiplexMessage;
                // Enhanced limits need both flags: ID up to 15 and data up to 0xFFFF; otherwise ID
                // up to 255 and data up to 0xFFF, so data 0x1000 fails unless enhanced.
                if (message.EnhancedConfig && IsEnhanced)
                {
                    if (message.MessageID > 15 || message.Data > 0xffff)
                        return new ValidationResult(false, "Please enter a valid message param.");
                }
                else if (message.MessageID > 0xff || message.Data > 0xfff)
                    return new ValidationResult(false, "Please enter a valid message param.");

                return ValidationResult.ValidResult;
            }
            else
            {
                ushort v;
                switch (Models.Enviroment.Current.Format)
                {
                    case Format.Dec:
                        {
                            // Text is parsed as ushort first, so input above 65535 fails as
                            // invalid rather than as too big; with Max 255, "300" parses and gets
                            // the too-big message.
                            if (ushort.TryParse(value.ToString(), out v))
                            {
                                return CheckRange(v);
                            }
                            else
                            {
                                return new ValidationResult(false, "Please enter a valid value. Value:" + value.ToString() + " is invalid.");
                            }
                        }
                    case Format.Hex:
                        {
                            if (ushort.TryParse(value.ToString(), NumberStyles.HexNumber, cultureInfo, out v))
                            {
                                return CheckRange(v);
                            }
                            else
                            {
                                return new ValidationResult(false, "Please enter a valid value. Value:" + value.ToString() + " is invalid.");
                            }
                        }
                    default:
                        return new ValidationResult(false, "Unsupport format");
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive, and the lower bound is checked first.
        /// </summary>
        private ValidationResult CheckRange(ushort v)
        {
            if (v >= Min)
            {
                if (v <= Max)
                {
                    return new ValidationResult(true, null);
                }
                else
                {
                    return new ValidationResult(false, string.Format("Please enter a value no bigger than {0}", Max));
                }
            }
            else
            {
                return new ValidationResult(false, string.Format("Please enter a value no smaller than {0}", Min));
            }
        }
    }
    public class BindableProperty<T> : System.Windows.DependencyObject
    {
        /// <summary>
        /// The default is default(T), such as 0 for int or null for a reference type.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ValueProperty =
        System.Windows.DependencyProperty.Register("Value", typeof(T), typeof(BindableProperty<T>), new System.Windows.PropertyMetadata(default(T)));


        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
