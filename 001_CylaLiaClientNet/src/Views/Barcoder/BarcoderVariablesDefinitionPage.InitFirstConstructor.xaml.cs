/*
 * Loads the page's XAML-defined controls, then makes the passed view model the source for their
 * data bindings.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderVariablesDefinitionPage : ContentPage
{
	public BarcoderVariablesDefinitionPage(BarcoderVariablesDefinitionViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	}
}
