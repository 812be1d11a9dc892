/*
 * Validates a sensor definition edited through a binding group against the bit length of each
 * channel its flags select, using the channels held by the main view model. The first failing
 * channel's message is returned; otherwise the group is valid.
 */
using MS.SENT.Gateway.Models;
using SentApi;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace MS.SENT.Gateway.MVVM.Validation
{
    class MainWindowValidationRule : ValidationRule
    {

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var bindingGroup = value as BindingGroup;
            // The group's first item must be a SensorDefinition; otherwise sensor is null and the
            // next line throws.
            var sensor = bindingGroup.Items[0] as SensorDefinition;

            if ((sensor.Channel & SensorChannel.One) != 0)
            {
                var result = Validate(sensor, Models.MainViewModel.Instance.Channel1);
                if (result != null)
                    return result;
            }
            if ((sensor.Channel & SensorChannel.Two) != 0)
            {
                var result = Validate(sensor, Models.MainViewModel.Instance.Channel2);
                if (result != null)
                    return result;
            }
            return ValidationResult.ValidResult;

        }
        private ValidationResult Validate(SensorDefinition sensor, Channel channel)
        {
            // Each nibble is 4 bits, so 6 nibbles give 24 bits: start bits 0 to 23 pass, and start
            // 20 with length 4 ends at 24 and passes, while length 5 fails.
            int bitLength = channel.NibbleCount * 4;
            if (sensor.StartBit < 0 || sensor.StartBit >= bitLength)
                return new ValidationResult(false, string.Format("Channel {0} sensors's startbit value is invalid.", channel.ChannelID));

            var stopBit = sensor.StartBit + sensor.Length;
            if (!(stopBit >= 0 && stopBit <= bitLength) || sensor.Length < 0)
                return new ValidationResult(false, string.Format("Channel {0} sensors's length value is invalid.", channel.ChannelID));

            return null;
        }
    }
}
