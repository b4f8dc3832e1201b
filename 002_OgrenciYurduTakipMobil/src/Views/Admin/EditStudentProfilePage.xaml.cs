/*
 * Binds the student profile editor to the view model passed in; the page starts no load itself.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class EditStudentProfilePage : ContentPage
{
    public EditStudentProfilePage(EditStudentProfilePageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
