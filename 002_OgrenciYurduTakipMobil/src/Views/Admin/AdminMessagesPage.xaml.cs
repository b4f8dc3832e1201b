/*
 * Binds the admin messages screen to its view model and runs LoadCommand each time the page
 * appears, so the messages are read again.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminMessagesPage : ContentPage
{
    public AdminMessagesPage(AdminMessagesPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AdminMessagesPageViewModel)BindingContext).LoadCommand.Execute(null);
    }
}
