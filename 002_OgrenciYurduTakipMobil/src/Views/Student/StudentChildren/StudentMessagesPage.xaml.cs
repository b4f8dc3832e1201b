/*
 * Binds the messages screen and runs LoadCommand once at construction rather than on every
 * appearance.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Student.StudentChildren;

public partial class StudentMessagesPage : ContentPage
{
    public StudentMessagesPage(StudentMessagesPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        viewModel.LoadCommand.Execute(null);
    }
}
