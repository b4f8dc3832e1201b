// Stand-in for the CommunityToolkit.Maui package (not served): maps the toolkit's XAML namespace,
// which CT_NumericUpDown*.xaml and BarcoderPage.xaml import as "toolkit", to the behaviours.
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
