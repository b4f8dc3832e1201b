/*
 * Binds the admin announcements screen to its view model and runs RefreshCommand on every
 * appearance, so the list is read again on each visit.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminAnnouncementsPage : ContentPage
{
    public AdminAnnouncementsPage(AdminAnnouncementsPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AdminAnnouncementsPageViewModel)BindingContext).RefreshCommand.Execute(null);
    }
}
