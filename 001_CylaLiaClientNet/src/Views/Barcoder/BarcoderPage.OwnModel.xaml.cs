/*
 * Builds the barcoder page from its XAML layout and binds it to a new BarcoderModel.
 */
using CommunityToolkit.Maui.Views;
using CylaLia.Client.Net.Data.Barcoder;
using CylaLia.Client.Net.Helpers;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Resources;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderPage : ContentPage
{
    public BarcoderPage()
    {
        InitializeComponent();
        // Each page instance gets its own model, which the XAML bindings resolve against.
        this.BindingContext = new BarcoderModel();
    }
}
