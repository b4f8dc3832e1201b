/*
 * A page that creates its own view model when built, binds its XAML to it, and reloads the scale
 * list each time the page appears.
 */
using System;
using CylaLia.Client.Net.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CylaLia.Client.Net.Views;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectWeightPage : ContentPage
{
    public SelectWeightPageViewModel ViewModel; 
    public SelectWeightPage()
    {
        InitializeComponent();
        ViewModel = new SelectWeightPageViewModel();
        BindingContext = ViewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // This runs on every appearance, not only the first, so coming back to the page fetches
        // the scale list again.
        await ViewModel.LoadScaleList();
        
    }
}
