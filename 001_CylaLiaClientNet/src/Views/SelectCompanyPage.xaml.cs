/*
 * Creates its view model from the given login and password, binds the page to it, and on each
 * appearance has it load data, then marks the data as loaded.
 */
namespace CylaLia.Client.Net.Views;

using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.Views.Controls;

using Microsoft.Maui.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectCompanyPage : ContentPage {
    private SelectCompanyPageViewModel ViewModel;

    public SelectCompanyPage(string login, string password) {
        InitializeComponent();

        ViewModel = new(login, password);
        BindingContext = ViewModel;
    }

    protected override void OnAppearing() {
        base.OnAppearing();
        ViewModel.LoadData();
        // Set only after LoadData returns, so it is true from the first appearance on.
        ViewModel.DataLoaded = true;
    }
}
