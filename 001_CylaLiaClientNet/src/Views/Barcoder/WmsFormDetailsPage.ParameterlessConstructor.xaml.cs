/*
 * Gives the partial page a constructor that takes no arguments.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class WmsFormDetailsPage : ContentPage
{
	/// <summary>
	/// Loads the controls declared in the page's XAML markup.
	/// </summary>
	public WmsFormDetailsPage() => InitializeComponent();
}
