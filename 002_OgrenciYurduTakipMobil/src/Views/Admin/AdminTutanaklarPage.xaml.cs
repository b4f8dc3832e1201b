/*
 * Binds the student records screen to its view model and runs TabSelectedCommand on each
 * appearance, which reloads all four record lists.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminTutanaklarPage : ContentPage
{
    public AdminTutanaklarPage(AdminTutanaklarPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AdminTutanaklarPageViewModel)BindingContext).TabSelectedCommand.Execute(null);
    }
}
