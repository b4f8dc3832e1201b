/*
 * Builds the barcoder page around an injected view model, giving it the page's navigation before
 * binding it.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.ViewModels.Barcoder.BarcoderWMS.BinToAndFromBin;
using CylaLia.Client.Net.ViewModels.Customer;
using CylaLia.Client.Net.ViewModels.DataRetrieval.Dapper;
using CylaLia.Client.Net.ViewModels.DataRetrieval.Dapper.CommandGenerator;
using CylaLia.Client.Net.ViewModels.Utils;
using CylaLia.Client.Net.Views.Barcoder.BarcoderWMS.BinToBin;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderPage : ContentPage
{
    public BarcoderPage(BarcoderViewModel barcoderViewModel)
    {
        InitializeComponent();
        // The view model gets the page's navigation before it becomes the binding context, so it
        // already holds navigation when bindings attach.
        barcoderViewModel.Navigation = Navigation;
        BindingContext = barcoderViewModel;
    }
}
