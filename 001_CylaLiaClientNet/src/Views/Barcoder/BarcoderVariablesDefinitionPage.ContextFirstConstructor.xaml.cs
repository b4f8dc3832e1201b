/*
 * Builds the page from an injected view model, bound before the XAML loads.
 */
namespace CylaLia.Client.Net.Views.Barcoder;

using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.ViewModels.Barcoder;


public partial class BarcoderVariablesDefinitionPage : ContentPage
{
	public BarcoderVariablesDefinitionPage(BarcoderVariablesDefinitionViewModel viewModel)
	{
        // Set first so XAML bindings resolve against the view model as they are created.
        BindingContext = viewModel;
        InitializeComponent();
    }
}
