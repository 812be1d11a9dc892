using System.Windows;
using System.Windows.Controls;

namespace MS.SENT.Views
{
	/// <summary>
	/// Interaction logic for AnalogueChannelConfig.xaml
	/// </summary>
	public partial class AnalogueChannelConfig : UserControl
	{
		public AnalogueChannelConfig()
		{
			// Loads the XAML; named elements exist only after this runs.
			InitializeComponent();
		}

    }
}
