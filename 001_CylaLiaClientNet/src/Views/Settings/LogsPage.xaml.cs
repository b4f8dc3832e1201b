/*
 * Settings view that creates its own view model, binds to it, and loads the log files as soon as
 * it is constructed.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views.Settings;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LogsPage : ContentView
{
    LogsPageViewModel ViewModel;
    public LogsPage()
    {
        // Builds the XAML-declared controls before the binding context is set.
        InitializeComponent();
        ViewModel = new LogsPageViewModel();
        BindingContext = ViewModel;
        ViewModel.LoadLogFiles();
    }
}
