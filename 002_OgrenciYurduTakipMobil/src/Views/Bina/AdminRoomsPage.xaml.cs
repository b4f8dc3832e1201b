/*
 * Binds the rooms screen to its view model and runs RefreshCommand each time the page appears, so
 * the rooms are read again.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Bina;

public partial class AdminRoomsPage : ContentPage
{
    public AdminRoomsPage(AdminRoomsPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AdminRoomsPageViewModel)BindingContext).RefreshCommand.Execute(null);
    }
}
