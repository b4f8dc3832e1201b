/*
 * Shows the weekend leave page: the view model given to the constructor becomes the binding
 * context, and its LoadCommand runs without a parameter each time the page appears.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Student.StudentChildren;

public partial class StudentWeekendLeavePage : ContentPage
{
    public StudentWeekendLeavePage(StudentWeekendLeavePageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((StudentWeekendLeavePageViewModel)BindingContext).LoadCommand.Execute(null);
    }
}
