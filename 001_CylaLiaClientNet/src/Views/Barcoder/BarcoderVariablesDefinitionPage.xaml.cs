using CylaLia.Client.Net.ViewModels.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderVariablesDefinitionPage : ContentPage
{
    public BarcoderVariablesDefinitionPage(BarcoderVariablesDefinitionViewModel vm)
    {
        // Set before InitializeComponent so the tab bindings through varPage find the view model
        // immediately.
        this.BindingContext = vm;
        InitializeComponent();
    }
}
