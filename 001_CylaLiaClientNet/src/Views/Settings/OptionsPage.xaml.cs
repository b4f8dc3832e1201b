/*
 * Builds a tabbed settings page whose XAML bindings resolve against a new options view model.
 */
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views.Settings;

public partial class OptionsPage : TabbedPage
{
    OptionsPageViewModel ViewModel;
    public OptionsPage()
    {
        InitializeComponent();
        ViewModel =  new OptionsPageViewModel();
        // Set after InitializeComponent, so the loaded XAML elements inherit this context.
        BindingContext = ViewModel;
    }
}
