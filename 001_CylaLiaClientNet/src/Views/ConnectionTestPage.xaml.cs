/*
 * Builds the page's XAML view, then binds it to a new connection-test view model per page
 * instance.
 */
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views;

public partial class ConnectionTestPage : ContentPage
{
    private ConnectionTestViewModel ViewModel;
	public ConnectionTestPage()
	{
		InitializeComponent();
        ViewModel = new ConnectionTestViewModel();
		// Bindings declared in the page's XAML resolve against this view model.
		BindingContext = ViewModel;
    }


}
