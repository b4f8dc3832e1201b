using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Barcoder
{
	/// <summary>
	/// Records the page's XAML source path; update it if the file moves.
	/// </summary>
	[Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Views\\Barcoder\\BarcoderDefinitionsPage.xaml")]
	public partial class BarcoderDefinitionsPage : ContentPage
	{
	}
}
