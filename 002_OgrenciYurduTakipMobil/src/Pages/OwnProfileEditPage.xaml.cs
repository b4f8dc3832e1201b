using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Pages;

/// <summary>
/// Created with new by the profile page, so it resolves its view model from the app's services itself.
/// </summary>
public partial class OwnProfileEditPage : ContentPage
{
    public OwnProfileEditPage()
    {
        InitializeComponent();
        BindingContext = Application.Current!.Handler!.MauiContext!.Services.GetRequiredService<EditOwnStudentProfilePageViewModel>();
        ((EditOwnStudentProfilePageViewModel)BindingContext).LoadCommand.Execute(null);
    }
}
