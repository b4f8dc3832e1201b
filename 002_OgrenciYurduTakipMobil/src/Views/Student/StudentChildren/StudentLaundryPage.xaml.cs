/*
 * Binds the laundry screen and runs RefreshCommand once at construction rather than on every
 * appearance.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Student.StudentChildren;

public partial class StudentLaundryPage : ContentPage
{
    public StudentLaundryPage(StudentLaundryPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        viewModel.RefreshCommand.Execute(null);
    }
}
