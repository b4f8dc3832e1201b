/*
 * Settings page that builds its own view model, binds it as the page's data context, then loads
 * its XAML layout.
 */
namespace CylaLia.Client.Net.Views.Settings;

using ViewModels;

public partial class WMSInfoPage : ContentPage
{
	ViewModels.WMSInfoPageViewModel ViewModel;

    public WMSInfoPage()
	{
        ViewModel = new WMSInfoPageViewModel();
        BindingContext = ViewModel;
        InitializeComponent();
    }
    /// <summary>
    /// Returning true marks the back press as handled, so the hardware back button never leaves
    /// this page.
    /// </summary>
    protected override bool OnBackButtonPressed() => true;

}
