/*
 * Binds the delete account screen to the view model passed in, with no load on appearing.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Student.StudentChildren;

public partial class DeleteAccountPage : ContentPage
{
    public DeleteAccountPage(DeleteAccountPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
