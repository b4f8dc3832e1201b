/*
 * Page that binds itself to a login view model created with the flag true, and reloads server info
 * whenever it appears.
 */
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views;

public partial class ReLoginPage : ContentPage
{
    LoginPageViewModel ViewModel;
    
    public ReLoginPage()
    {
        InitializeComponent();
        
        ViewModel = new LoginPageViewModel(true);
        BindingContext = ViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, not just at construction, so returning to the page refreshes
        // the server info.
        ViewModel.LoadServerInfo();
    }
}
