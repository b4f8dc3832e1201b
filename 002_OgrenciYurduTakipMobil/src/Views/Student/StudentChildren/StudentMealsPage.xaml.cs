/*
 * Binds the meals screen and runs RefreshCommand once at construction rather than on every
 * appearance.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Student.StudentChildren;

public partial class StudentMealsPage : ContentPage
{
    public StudentMealsPage(StudentMealsPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        viewModel.RefreshCommand.Execute(null);
    }
}
