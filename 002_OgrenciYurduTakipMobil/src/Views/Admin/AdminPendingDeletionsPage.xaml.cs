/*
 * Binds the pending deletions screen to its view model and runs RefreshCommand on every
 * appearance, so the list is read again on each visit.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminPendingDeletionsPage : ContentPage
{
    public AdminPendingDeletionsPage(AdminPendingDeletionsPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AdminPendingDeletionsPageViewModel)BindingContext).RefreshCommand.Execute(null);
    }
}
