using CylaLia.Client.Net.ViewModels.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderTestPage : ContentPage
{
  /// <summary>
  /// BindingContext is set before InitializeComponent so the compiled bindings resolve on load.
  /// </summary>
  public BarcoderTestPage(BarcoderTestViewModel viewModel)
  {
    BindingContext = viewModel;
    InitializeComponent();
  }
}
