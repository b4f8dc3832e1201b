namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderTestPage : ContentPage
{
  /// <summary>
  /// No BindingContext is set here, so bindings need one assigned.
  /// </summary>
  public BarcoderTestPage()
  {
    InitializeComponent();
  }
}
