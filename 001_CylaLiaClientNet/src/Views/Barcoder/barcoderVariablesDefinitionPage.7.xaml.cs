using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using CylaLia.Client.Net.Models.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;
public partial class BarcoderVariablesDefinitionPage : ContentPage
{
}
