/*
 * Binds the complaints screen to its view model and runs LoadCommand each time the page appears,
 * so the complaints are read again.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Student.StudentChildren;

public partial class ComplaintsPage : ContentPage
{
    public ComplaintsPage(ComplaintsPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((ComplaintsPageViewModel)BindingContext).LoadCommand.Execute(null);
    }
}
