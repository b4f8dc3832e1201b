/*
 * .NET MAUI page whose XAML bindings resolve against the view model passed in.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderAssignmentEditPage : ContentPage
{
    public BarcoderAssignmentEditPage(BarcoderAssignmentEditPageViewModel viewModel)
    {
        // Set before InitializeComponent so bindings find their source as XAML loads.
        BindingContext = viewModel;
        InitializeComponent();
    }
}
