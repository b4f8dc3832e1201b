/*
 * Binds the weekend leave screen to its view model and runs LoadCommand each time the page
 * appears, so its data is read again.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminWeekendLeavePage : ContentPage
{
    public AdminWeekendLeavePage(AdminWeekendLeavePageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AdminWeekendLeavePageViewModel)BindingContext).LoadCommand.Execute(null);
    }
}
