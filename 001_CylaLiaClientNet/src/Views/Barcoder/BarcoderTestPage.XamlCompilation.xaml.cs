using CylaLia.Client.Net.Common;
using CylaLia.Client.Net.Controls;
using CylaLia.Client.Net.DataObjectHandlers;
using CylaLia.Client.Net.ViewModels.Barcoder;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using NLog;

namespace CylaLia.Client.Net.Views.Barcoder;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BarcoderTestPage : ContentPage
{
}
