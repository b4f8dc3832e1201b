/*
 * Binds the room detail screen to the view model passed in; the page starts no load itself.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Bina;

public partial class AdminRoomDetailPage : ContentPage
{
    public AdminRoomDetailPage(AdminRoomDetailPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
