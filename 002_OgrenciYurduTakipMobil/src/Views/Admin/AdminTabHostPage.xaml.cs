using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminTabHostPage : ContentPage
{
    public AdminTabHostPage(AdminTabHostViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
