/*
 * Login page that shares its navigation through Splat, binds a new view model, and reloads server
 * and user data whenever shown.
 */
using CylaLia.Client.Net.ViewModels;
using Splat;

namespace CylaLia.Client.Net.Views;

public partial class LoginPage : ContentPage
{
    LoginPageViewModel ViewModel;
    public LoginPage()
    {
        InitializeComponent();
        // The lambda reads this page's Navigation only when INavigation is first resolved, then
        // that instance is reused.
        Locator.CurrentMutable.RegisterLazySingleton(() => this.Navigation, typeof(INavigation));

        ViewModel = new LoginPageViewModel(false);
        BindingContext = ViewModel;
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        ViewModel.LoadServerInfo();
        ViewModel.LoadUserData();
    }
}
