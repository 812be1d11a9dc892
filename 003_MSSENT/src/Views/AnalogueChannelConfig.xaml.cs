using System.Windows;
using System.Windows.Controls;
using MS.SENT.Gateway.Views.SignalConfiguration;

namespace MS.SENT.Views
{
	/// <summary>
	/// Interaction logic for AnalogueChannelConfig.xaml
	/// </summary>
	public partial class AnalogueChannelConfig : UserControl
	{
		public AnalogueChannelConfig()
		{
			InitializeComponent();
		}

    }
}
