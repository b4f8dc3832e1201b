/*
 * Builds the rule-editing page around an injected view model and binds it as the page's data
 * source.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;
public partial class BarcoderEditRulePage : ContentPage
{
    public BarcoderEditRulePage(BarcoderEditRulePageViewModel _viewModel)
	{
        // Hands the page's navigation to the view model so it can navigate from this page.
        _viewModel.Navigation = Navigation;
        this.BindingContext = _viewModel;
        InitializeComponent();
    }
}
