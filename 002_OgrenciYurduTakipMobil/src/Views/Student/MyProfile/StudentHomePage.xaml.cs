using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Student.MyProfile;

public partial class StudentHomePage : ContentPage
{
    public StudentHomePage(StudentHomePageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    /// <summary>The summary is read again each time the home shows, e.g. back from a page.</summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((StudentHomePageViewModel)BindingContext).LoadCommand.Execute(null);
    }
}
