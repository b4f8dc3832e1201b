namespace CylaLia.Client.Net.Views.Barcoder;

using CommunityToolkit.Mvvm.Messaging;
using CylaLia.Client.Net.Interfaces;
using CylaLia.Client.Net.Messages;
using CylaLia.Client.Net.Managers.Barcoder;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Models.Barcoder.Rules;
using CylaLia.Client.Net.ViewModels.Barcoder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

/// <summary>
/// Page for managing barcode processing rules.
/// </summary>
public partial class BarcoderDefinitionsPage : ContentPage
{
}
