namespace CylaLia.Client.Net.Views.Barcoder;

[XamlCompilation(XamlCompilationOptions.Compile)]
[QueryProperty(nameof(Variable), nameof(Variable))]
public partial class BarcoderVariablesDefinitionPage : ContentPage
{
}
