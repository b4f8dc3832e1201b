/*
 * Shows a WMS form's header, property grid and action buttons, all taken from the
 * WmsFormDetailsViewModel set as the page's BindingContext. When the page is navigated to and the
 * view model has no transaction yet, the form data is loaded and the views are bound through a
 * completion callback. When a transaction already exists, the views are rebound at once, unless
 * the page is coming back from a page it navigated to. Each arrival also starts listening for
 * scanned barcodes. A PropertyChanged handler reacts to scanning-segment selection and to changes
 * in the filter stack.
 */
using CommunityToolkit.Mvvm.Input;
using CylaLia.Client.Net.Models.Barcoder.Common;
using CylaLia.Client.Net.Models.Barcoder.FormData;
using CylaLia.Client.Net.Repositories.Barcoder;
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Barcoder.ManuallyFilterModal;
using CylaLia.Client.Net.Views.Shared;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class WmsFormDetailsPage : ContentPage, ILoadingPage
{
    /// <summary>
    /// Set whenever the page is navigated away from and cleared at the end of each OnNavigatedTo,
    /// so a return keeps the existing bindings instead of rebinding.
    /// </summary>
    bool isReturningFromChild = false;

    public WmsFormDetailsPage()
    {
        InitializeComponent();

        // Placeholders give the header and grid something to bind to until the view model's data
        // is loaded.
        HeaderProperties.BindingContext = new WmsFormHeaderDataViewModel();
        GridOfProperties.ItemsSource = new ObservableCollection<SimpleDataObject>();
        GridOfProperties_ItemDataTemplateSelector();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();   
    }

    protected override async void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        bool wasAlreadyLoaded = false;
        // A null transaction marks a form that has not been loaded yet.
        if ((BindingContext as WmsFormDetailsViewModel).WMSTransaction == null)
        {
            (BindingContext as WmsFormDetailsViewModel).OnLoadingFinished = (args) => WMSLoadingCompleted(args);
            await (BindingContext as WmsFormDetailsViewModel).LoadWmsFormData();

            (BindingContext as WmsFormDetailsViewModel).PropertyChanged += UpdateGridsMenuScanningSegmentIsToBeVisible;
        }
        else if(!isReturningFromChild)
        {
            __loadWmsFormPageData();
            wasAlreadyLoaded = true;
        }

        // The loading screen is hidden here after a load or on a return from a child page, but not
        // after a direct rebind.
        if(!wasAlreadyLoaded)
        {
            (BindingContext as WmsFormDetailsViewModel).HideLoadingScreenIfAllOtherLoadingsFinishedFirst();
        }

        isReturningFromChild = false;

        // Not awaited, so navigation finishes while barcode listening continues.
        _ = CaptureBarcodeFromScanner();
    }
    protected override void OnNavigatingFrom(NavigatingFromEventArgs args)
    {
        base.OnNavigatingFrom(args);
        isReturningFromChild = true;
    }

    private async Task CaptureBarcodeFromScanner()
    {
        await (BindingContext as WmsFormDetailsViewModel).ListenForScannedBarcode();

    }

    private void __loadWmsFormPageData()
    {
        GridOfProperties.ItemsSource = (BindingContext as WmsFormDetailsViewModel).ObservableGridFormDisplayConfiguration;
        GridOfButtons.BindingContext = (BindingContext as WmsFormDetailsViewModel).ExternalActionsButtons;
        HeaderProperties.BindingContext = (BindingContext as WmsFormDetailsViewModel).HeaderProperties;
    }

    public void WMSLoadingCompleted(object model)
    {
        __loadWmsFormPageData();

        var wmsFormDetailsViewModel = (BindingContext as WmsFormDetailsViewModel);
        // Replaces the collection with a new instance built from the current one, so anything
        // bound to it sees a new reference.
        wmsFormDetailsViewModel.SupportedScanningSegments = new(wmsFormDetailsViewModel.SupportedScanningSegments);
    }

    public void ShowLoading()
    {
        leLoadingScreen.IsVisible = true;
    }

    public void HideLoading()
    {
        leLoadingScreen.IsVisible = false;
    }

    private void GridOfProperties_ItemDataTemplateSelector()
    {
        // Each grid item is drawn as a single auto-width label showing the item's Value.
        DataTemplate customDataTemplate = new DataTemplate(() =>
        {
            var grid = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                }
            };

            var label = new Label
            {
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(label, 0);
            label.SetBinding(Label.TextProperty, "Value");

            grid.Children.Add(label);

            return grid;
        });

        GridOfProperties.ItemTemplate = customDataTemplate;
    }

    private void UpdateGridsMenuScanningSegmentIsToBeVisible(object? sender, PropertyChangedEventArgs e)
    {

        var vm = (sender as WmsFormDetailsViewModel);

        if (e.PropertyName == nameof(vm.SelectedScanningSegment))
        {
            // For example, a selected value of "GRID" shows the grid and hides the menu, and a
            // null selection hides both.
            vm.IsToBeVisibleGrid = vm.SelectedScanningSegment?.Value == nameof(WMSScanningSegments.GRID);
            vm.IsToBeVisibleMenu = vm.SelectedScanningSegment?.Value == nameof(WMSScanningSegments.MENU);
            vm.SupportedScanningSegments = new(vm.SupportedScanningSegments);

            vm.HideDimmingView();
        }

        if (e.PropertyName == nameof(vm.StackedFilters))
        {
            if (vm.StackedFilters != null)
            {
                // Passes the second-to-last stacked filter to the dialog: with a count of 3, the
                // entry at index 1 is used.
                ManuallyFilterModalDialog manuallyFilterModalDialog = new(vm.StackedFilters[vm.StackedFilters.Count - 2]);
                // Confirming the dialog hands control back to the view model to continue
                // processing the stack.
                manuallyFilterModalDialog.PositiveDismissed += vm.ContinueProcessingStack;
                App.Current.OpenPopup(manuallyFilterModalDialog);
            }
          
        }

    }

    /// <summary>
    /// Delegates filter selection entirely to the view model.
    /// </summary>
    private void OnShowFilterSelectionModalButtonClicked(object sender, EventArgs args)
    {
        (BindingContext as WmsFormDetailsViewModel).IntermediaryFilterSelection();
    }
}
