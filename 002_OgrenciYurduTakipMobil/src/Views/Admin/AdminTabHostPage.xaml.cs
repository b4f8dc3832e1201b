using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminTabHostPage : ContentPage
{
    public AdminTabHostPage(AdminTabHostViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    /// <summary>No tab stays selected while the host shows, so tapping the last one opens it again.</summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        TabList.SelectedItem = null;
    }
}
