/*
 * Binds the admin complaints screen to its view model and runs RefreshCommand on every appearance.
 * When the view model asks to highlight a complaint, the page centres it in the resolved or active
 * list, chosen by IsResolved.
 */
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Admin;

public partial class AdminComplaintsPage : ContentPage
{
    public AdminComplaintsPage(AdminComplaintsPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        viewModel.ComplaintHighlightRequested += (s, complaint) =>
            (complaint.IsResolved ? ResolvedList : ActiveList).ScrollTo(complaint, position: ScrollToPosition.Center);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AdminComplaintsPageViewModel)BindingContext).RefreshCommand.Execute(null);
    }
}
