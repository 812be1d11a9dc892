/*
 * An empty class that declares no members and implements no interfaces.
 */
using MS.SENT.Gateway.Models;
using SentApi;
using System.Windows.Controls;

namespace MS.SENT.MVVM.Converters
{
	public class AnalogueChannelBindingWarningConverter
	{
	}

}
