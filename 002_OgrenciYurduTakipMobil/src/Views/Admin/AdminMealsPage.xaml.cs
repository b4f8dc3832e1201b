/*
 * Binds the admin meals screen to its view model and runs RefreshCommand each time the page
 * appears, reloading the selected day's data.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminMealsPage : ContentPage
{
    public AdminMealsPage(AdminMealsPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AdminMealsPageViewModel)BindingContext).RefreshCommand.Execute(null);
    }
}
