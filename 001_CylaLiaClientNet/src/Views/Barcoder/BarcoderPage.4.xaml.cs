using CylaLia.Client.Net.ViewModels.Barcoder;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderPage : ContentPage
{
}
