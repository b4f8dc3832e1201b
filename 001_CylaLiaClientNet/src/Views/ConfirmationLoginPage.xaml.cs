/*
 * Page that binds to the view model passed to its constructor and has it load server info each
 * time the page appears.
 */
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views;

public partial class ConfirmationLoginPage : ContentPage
{
    ConfirmationLoginPageViewModel ViewModel;
    public ConfirmationLoginPage(ConfirmationLoginPageViewModel vm)
    {
        InitializeComponent();

        ViewModel = vm;
        BindingContext = ViewModel;
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, not only the first, so server info reloads when the user
        // returns to this page.
        ViewModel.LoadServerInfo();
    }
}
