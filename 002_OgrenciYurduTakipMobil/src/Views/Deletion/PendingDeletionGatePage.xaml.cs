/*
 * Binds the pending deletion gate screen to the view model passed in, with no load on appearing.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Views.Deletion;

public partial class PendingDeletionGatePage : ContentPage
{
    public PendingDeletionGatePage(PendingDeletionGatePageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
