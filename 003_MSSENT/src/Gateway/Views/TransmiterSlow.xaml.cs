/*
 * A WPF control for composing one slow-channel SENT frame from an ID and two data fields and
 * handing its bytes to a bound command. The ChannelMode property switches the form between short
 * and enhanced serial layouts and sets the validation limits for the ID and second data field; the
 * enhanced check box then flips those limits again. A format change, whether set on the Format
 * property or raised by the shared environment, rewrites the three text boxes between decimal and
 * hex. On transmit, all three bindings are validated, then a message is built from ID, Data and
 * the bound channel's mode.
 */
namespace MS.SENT.Gateway.Views
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  /// <summary>
  /// Interaction logic for TransmiterSlow.xaml
  /// </summary>
  public partial class TransmiterSlow : UserControl
  {
    #region dependency property backing fields

    /// <summary>
    /// Defaults to decimal; each change is routed through SetFormat to convert the text already
    /// shown.
    /// </summary>
    public static readonly DependencyProperty FormatProperty =
      DependencyProperty.Register("Format", typeof(SentApi.Format), typeof(TransmiterSlow),
        new PropertyMetadata(SentApi.Format.Dec, FormatPropertyChanged));

    /// <summary>
    /// The change callback is empty, so a new channel is only read when transmitting.
    /// </summary>
    public static readonly DependencyProperty ChannelProperty =
      DependencyProperty.Register("Channel", typeof(SentApi.Channel), typeof(TransmiterSlow),
        new PropertyMetadata(null, PublisherChannelPropertyChanged));

    public static readonly DependencyProperty CommandProperty =
      DependencyProperty.Register("Command", typeof(ICommand), typeof(TransmiterSlow));

    /// <summary>
    /// Only a change callback is given, so the layout is set up only once a mode value is assigned.
    /// </summary>
    public static readonly DependencyProperty ChannelModeProperty =
      DependencyProperty.Register("ChannelMode", typeof(SentApi.SlowChannelMode), typeof(TransmiterSlow), new PropertyMetadata(ChannelModeChanged));

    #endregion

    #region dependency property wrapper

    public SentApi.SlowChannelMode ChannelMode
    {
      get { return (SentApi.SlowChannelMode)GetValue(ChannelModeProperty); }
      set { SetValue(ChannelModeProperty, value); }
    }

    public SentApi.Channel Channel
    {
      get { return (GetValue(ChannelProperty) as SentApi.Channel); }
      set { SetValue(ChannelProperty, value); }
    }

    public ICommand Command
    {
      get { return (ICommand)GetValue(CommandProperty); }
      set { SetValue(CommandProperty, value); }
    }

    public SentApi.Format Format
    {
      get { return (SentApi.Format)GetValue(FormatProperty); }
      set { SetValue(FormatProperty, value); }
    }

    #endregion

    #region public properties

    public byte[] Data { get; set; }

    public byte ID { get; set; }

    #endregion

    #region constructor

    public TransmiterSlow()
    {
      // Two bytes, passed whole to the message's SetData on transmit.
      Data = new byte[2];
      ID = 0;

      InitializeComponent();

      // Lets a format change on the shared environment reach every instance of this control.
      Models.Enviroment.Current.FormatChanged += Current_FormatChanged;
    }

    #endregion

    #region event handling

    private void Current_FormatChanged(object sender, SentApi.Format e)
    {
      SetFormat(e);
    }

    private static void FormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (e.OldValue == e.NewValue) { return; }

      var control = d as TransmiterSlow;
      control.SetFormat((SentApi.Format)e.NewValue);
    }
    /// <summary>
    /// Only ShortSerial and EnhancedSerial are handled. Any other mode leaves the controls and limits unchanged.
    /// </summary>
    private static void ChannelModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var control = d as TransmiterSlow;

      // ShortSerial caps the ID at 15 (4 bits), disables the second data field and shows "-" in
      // it; EnhancedSerial allows an ID up to 255 and second data up to 15.
      switch (control.ChannelMode)
      {
        case SentApi.SlowChannelMode.ShortSerial:
          control.enhanced_CheckBox.IsEnabled = false;
          control.enhanced_CheckBox.IsChecked = false;

          control.data2_TextBox.IsEnabled = false;
          control.data2_TextBox.Text = "-";

          control.IdValidation.Max = 15;

          control.desc_TextBox.Text = @"4 bits [0 to 15]";
          break;
        case SentApi.SlowChannelMode.EnhancedSerial:
          control.enhanced_CheckBox.IsEnabled = true;

          control.data2_TextBox.IsEnabled = true;

          control.IdValidation.Max = 255;
          control.Data2Validation.Max = 15;

          control.desc_TextBox.Text = @"4 or 12 bits [0 to 15 -or- 0 to 255]";
          break;
      }

    }

    private static void PublisherChannelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// Checking moves the width from the ID to the second field: ID max 15, second data max 255.
    /// Pushing each binding's source re-runs validation, so a value entered earlier, such as ID
    /// 200, is flagged now.
    /// </summary>
    private void enhanced_CheckBox_Checked(object sender, RoutedEventArgs e)
    {
      IdValidation.Max = 15;
      Data2Validation.Max = 255;

      desc_TextBox.Text = "enhanced";

      id_TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      data1_TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      data2_TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
    }

    /// <summary>
    /// Restores the unchecked limits (ID max 255, second data max 15) and revalidates the three
    /// fields the same way.
    /// </summary>
    private void enhanced_CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      IdValidation.Max = 255;
      Data2Validation.Max = 15;

      desc_TextBox.Text = "normal";

      id_TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      data1_TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      data2_TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
    }

    private void transmit_Button_Click(object sender, RoutedEventArgs e)
    {
      // Checks the current text against the validation rules without writing to the source; &&
      // stops at the first failing field.
      bool isValid = id_TextBox.GetBindingExpression(TextBox.TextProperty).ValidateWithoutUpdate() &&
                     data1_TextBox.GetBindingExpression(TextBox.TextProperty).ValidateWithoutUpdate() &&
                     data2_TextBox.GetBindingExpression(TextBox.TextProperty).ValidateWithoutUpdate();

      if (isValid)
      {
        var message = new SentApi.Message();

        message.ID = ID;
        message.EnhancedFormat = enhanced_CheckBox.IsChecked.Value;
        message.SetData(Data);
        // The frame type comes from the bound channel's own mode, not from ChannelMode, so Channel
        // must be set before transmitting.
        message.Frame = Channel.SlowChannelMode;

        // With no command bound, nothing is sent and no message is shown.
        Command?.Execute(message.GetSlowFrameBytes());
      }
      else
      {
        MessageBox.Show("At least one invalid data entry made, please retry.", "Invalid value", MessageBoxButton.OK, MessageBoxImage.Hand);
      }
    }

    #endregion

    #region public methodes

    /// <summary>
    /// Converts the text in place, taking it to be in the other format; any other format value
    /// leaves the boxes unchanged.
    /// </summary>
    public void SetFormat(SentApi.Format format)
    {
      switch (format)
      {
        case SentApi.Format.Dec:
          id_TextBox.Text = SentApi.Extensions.ConvertFromHex(id_TextBox.Text);
          data1_TextBox.Text = SentApi.Extensions.ConvertFromHex(data1_TextBox.Text);
          data2_TextBox.Text = SentApi.Extensions.ConvertFromHex(data2_TextBox.Text);
          break;
        case SentApi.Format.Hex:
          id_TextBox.Text = SentApi.Extensions.ConvertToHex(id_TextBox.Text);
          data1_TextBox.Text = SentApi.Extensions.ConvertToHex(data1_TextBox.Text);
          data2_TextBox.Text = SentApi.Extensions.ConvertToHex(data2_TextBox.Text);
          break;
      }
    }

    #endregion
  }
}
