using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminUsersPage : ContentPage
{
    public AdminUsersPage(AdminUsersPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    /// <summary>The list is read again each time the page shows, e.g. back from a deleted student.</summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AdminUsersPageViewModel)BindingContext).RefreshCommand.Execute(null);
    }
}
