/*
 * Constructs the page and loads the interface declared in its XAML markup.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.ViewModels.Barcoder;
using CommunityToolkit.Maui.Views;
using CylaLia.Client.Net.Models.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder
{
    public partial class BarcoderVariablesDefinitionPage : ContentPage
    {
        public BarcoderVariablesDefinitionPage()
        {
            // Creates the XAML-declared controls and assigns the named element fields, so code
            // must not use those fields before this call.
            InitializeComponent();
        }
    }
}
