namespace MS.SENT.Gateway.Views
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for TestTab.xaml
  /// </summary>
  public partial class TestTab : UserControl
  {
    #region constructor

    /// <summary>
    /// The panel's XAML defines only an empty Grid, so nothing else is built.
    /// </summary>
    public TestTab()
    {
      InitializeComponent();
    }

    #endregion
  }
}
