using CylaLia.Client.Net.ViewModels.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderPage : ContentPage
{
    public BarcoderPage(BarcoderViewModel _viewModel)
    {
        // Gives the view model this page's navigation stack before binding.
        _viewModel.Navigation = Navigation;
        BindingContext = _viewModel;
        InitializeComponent();
    }
}
