/*
 * Page that builds its own view model, passing a navigation object when one is given, and makes it
 * the binding source.
 */
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views;

public partial class MessagePage : ContentPage
{
	public MessagePageViewModel ViewModel;
	public MessagePage()
	{
		InitializeComponent();
		ViewModel = new MessagePageViewModel();
		BindingContext = ViewModel;
	}
	public MessagePage(INavigation navigation)
	{
		InitializeComponent();
		// Only this constructor hands navigation to the view model.
		ViewModel = new MessagePageViewModel(navigation);
		BindingContext = ViewModel;
	}
}
