/*
 * Binds the admin notifications screen to its view model and runs RefreshCommand on every
 * appearance, so the list is read again on each visit.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminNotificationsPage : ContentPage
{
    public AdminNotificationsPage(AdminNotificationsPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AdminNotificationsPageViewModel)BindingContext).RefreshCommand.Execute(null);
    }
}
