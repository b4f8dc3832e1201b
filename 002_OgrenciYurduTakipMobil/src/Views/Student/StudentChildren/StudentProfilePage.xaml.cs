using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Student.StudentChildren;

public partial class StudentProfilePage : ContentPage
{
    public StudentProfilePage(StudentProfilePageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    /// <summary>Loads on every appearance, so the profile is fresh after the own-profile editor closes.</summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((StudentProfilePageViewModel)BindingContext).LoadCommand.Execute(null);
    }
}
