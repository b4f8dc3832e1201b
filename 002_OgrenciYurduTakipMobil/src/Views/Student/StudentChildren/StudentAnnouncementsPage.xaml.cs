/*
 * Binds the announcements screen and runs LoadCommand once in the constructor, so it loads when
 * created rather than on each appearance.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Student.StudentChildren;

public partial class StudentAnnouncementsPage : ContentPage
{
    public StudentAnnouncementsPage(StudentAnnouncementsHubViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        viewModel.LoadCommand.Execute(null);
    }
}
