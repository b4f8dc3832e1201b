using CylaLia.Core6;
using CylaLia.Client.Net.Interfaces;
using CylaLia.Client.Net.Models.Abstractions;
using CylaLia.Client.Net.Operations.Base.Forwarding;
using CylaLia.Client.Net.ViewModels.Barcoder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Views.Layouts;
using CylaLia.Client.Net.Views.Abstractions;
using CylaLia.Client.Net.Views.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Maui.Layouts;
using CommunityToolkit.Maui.Core.Views;
using Microsoft.Maui.Storage;

#if WINDOWS
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml;
using CylaLia.Client.Net.Extensions;
#endif

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderVariablesDefinitionPage : ContentPage
{
    public BarcoderVariablesDefinitionPage(BarcoderVariablesDefinitionViewModel viewModel) : base()
    {
        BindingContext = viewModel;

        viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        InitializeComponent();
    }

    private void ViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(BarcoderVariablesDefinitionViewModel.Decoder))
        {
            swUserGS1Decoder.IsToggled = (this.BindingContext as BarcoderVariablesDefinitionViewModel)?.Decoder?.UseGs1Decoder ?? false;
        }
    }

    protected override void OnAppearing()
    {
        swUserGS1Decoder.IsToggled = (this.BindingContext as BarcoderVariablesDefinitionViewModel)?.Decoder?.UseGs1Decoder ?? false;
        (BindingContext as BarcoderVariablesDefinitionViewModel).InputVariablesCollection.CollectionChanged -= InputVariablesCollectionOnCollectionChanged;
        (BindingContext as BarcoderVariablesDefinitionViewModel).InputVariablesCollection.CollectionChanged += InputVariablesCollectionOnCollectionChanged;
    }

    protected override void OnDisappearing()
    {
        (BindingContext as BarcoderVariablesDefinitionViewModel).InputVariablesCollection.CollectionChanged -= InputVariablesCollectionOnCollectionChanged;
    }

    private void InputVariablesCollectionOnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if ((this.BindingContext as BarcoderVariablesDefinitionViewModel)?.NewInputVariableCommand is { } command && command.CanExecute(null))
            command.Execute(null);
    }

    private async void swUserGS1Decoder_Toggled(object? sender, ToggledEventArgs e)
    {
        if (BindingContext is BarcoderVariablesDefinitionViewModel viewModel)
        {
            var showCategoryMessage = false;
            if (viewModel.Decoder is { } decoder)
            {
                if (e.Value && !decoder.UseGs1Decoder)
                {
                    decoder.UseGs1Decoder = true;
                    if (!viewModel.InputVariablesCollection.Any(x => x.Name == "@gs1_decoder.gtin"))
                    {
                        AddVariableFromTemplate("@gs1_decoder.gtin");
                        showCategoryMessage = true;
                    }
                    if (!viewModel.InputVariablesCollection.Any(x => x.Name == "@gs1_decoder.serial"))
                    {
                        AddVariableFromTemplate("@gs1_decoder.serial");
                        showCategoryMessage = true;
                    }
                    if (!viewModel.InputVariablesCollection.Any(x => x.Name == "@gs1_decoder.expiration_date"))
                    {
                        AddVariableFromTemplate("@gs1_decoder.expiration_date");
                        showCategoryMessage = true;
                    }
                    if (!viewModel.InputVariablesCollection.Any(x => x.Name == "@gs1_decoder.lot"))
                    {
                        AddVariableFromTemplate("@gs1_decoder.lot");
                        showCategoryMessage = true;
                    }
                    if (!viewModel.InputVariablesCollection.Any(x => x.Name == "@gs1_decoder.production_date"))
                    {
                        AddVariableFromTemplate("@gs1_decoder.production_date");
                        showCategoryMessage = true;
                    }
                }
                else if (!e.Value && decoder.UseGs1Decoder)
                {
                    decoder.UseGs1Decoder = false;
                    if (viewModel.InputVariablesCollection.FirstOrDefault(x => x.Name == "@gs1_decoder.gtin") is { } gs1DecoderGtinVariable)
                    {
                        DeleteCommand_Invoked(new MenuFlyoutItem { BindingContext = gs1DecoderGtinVariable }, EventArgs.Empty);
                        showCategoryMessage = true;
                    }
                    if (viewModel.InputVariablesCollection.FirstOrDefault(x => x.Name == "@gs1_decoder.serial") is { } gs1DecoderSerialVariable)
                    {
                        DeleteCommand_Invoked(new MenuFlyoutItem { BindingContext = gs1DecoderSerialVariable }, EventArgs.Empty);
                        showCategoryMessage = true;
                    }
                    if (viewModel.InputVariablesCollection.FirstOrDefault(x => x.Name == "@gs1_decoder.expiration_date") is { } gs1DecoderExpirationDateVariable)
                    {
                        DeleteCommand_Invoked(new MenuFlyoutItem { BindingContext = gs1DecoderExpirationDateVariable }, EventArgs.Empty);
                        showCategoryMessage = true;
                    }
                    if (viewModel.InputVariablesCollection.FirstOrDefault(x => x.Name == "@gs1_decoder.lot") is { } gs1DecoderLotVariable)
                    {
                        DeleteCommand_Invoked(new MenuFlyoutItem { BindingContext = gs1DecoderLotVariable }, EventArgs.Empty);
                        showCategoryMessage = true;
                    }
                    if (viewModel.InputVariablesCollection.FirstOrDefault(x => x.Name == "@gs1_decoder.production_date") is { } gs1DecoderProductionDateVariable)
                    {
                        DeleteCommand_Invoked(new MenuFlyoutItem { BindingContext = gs1DecoderProductionDateVariable }, EventArgs.Empty);
                        showCategoryMessage = true;
                    }
                }
            }
            if (showCategoryMessage)
            {
#if WINDOWS
                await AppShell.DisplayInPageToastAsync("FFB018", $"{Translations.Get("HiddenCategoryVariablesInformation")}", "#FFFFFF");
#else
                await DisplayAlert(Translations.Get("Message"), Translations.Get("HiddenCategoryVariablesInformation"), Translations.Get("OK"));
#endif
            }
        }
    }

    private void AddVariableFromTemplate(string no)
    {
        if (BindingContext is BarcoderVariablesDefinitionViewModel viewModel)
        {
            if (viewModel.AvailableTemplates?.FirstOrDefault(x => x.No == no) is { } template)
            {
                BarcodeVariable newVariable = new()
                {
                    Name = template.No,
                    Description = template.Name,
                    Separator = template.Separator,
                    Length = template.Length,
                    Required = false,
                    CheckLength = false
                };
                viewModel.InputVariablesCollection.Add(newVariable);
                for (int i = 0; i < viewModel.InputVariablesCollection.Count; i++)
                {
                    BarcodeVariable? inputVariable;
                    if ((inputVariable = viewModel.InputVariablesCollection[i]) == null)
                        throw new Exception("The collection `ForwardColumns` contains a null!");

                    if (inputVariable == newVariable) inputVariable.Ordinal = i + 1;
                    else inputVariable.Ordinal = inputVariable.Ordinal;
                }
            }
        }
    }

    private void CopyCommand_Invoked(object sender, EventArgs e)
    {
        var variable = sender is BindableObject { BindingContext: BarcodeVariable item } ? (BarcodeVariable)item : null;

        if (variable == null)
            return;

        BarcodeVariable copy = variable.Clone();
        if (BindingContext is BarcoderVariablesDefinitionViewModel viewModel)
        {
            viewModel.InputVariablesCollection.Add(copy);
            for (int i = 0; i < viewModel.InputVariablesCollection.Count; i++)
            {
                BarcodeVariable? inputVariable;
                if ((inputVariable = viewModel.InputVariablesCollection[i]) == null)
                    throw new Exception("The collection `ForwardColumns` contains a null!");

                if (inputVariable == copy) inputVariable.Ordinal = i + 1;
                else inputVariable.Ordinal = inputVariable.Ordinal;
            }
        }
    }

    private void DeleteCommand_Invoked(object sender, EventArgs e)
    {
        var variable = sender is BindableObject { BindingContext: BarcodeVariable item } ? (BarcodeVariable)item : null;
        if (variable == null)
            return;

        if (this.BindingContext is BarcoderVariablesDefinitionViewModel viewModel)
        {
            if (viewModel.InputVariablesCollection.Contains(variable))
                viewModel.InputVariablesCollection.Remove(variable);

            for (int i = 0; i < viewModel.InputVariablesCollection.Count; i++)
            {
                BarcodeVariable? inputVariable;
                if ((inputVariable = viewModel.InputVariablesCollection[i]) == null)
                    throw new Exception("The collection `ForwardColumns` contains a null!");

                inputVariable.Ordinal = i + 1;
            }
        }
    }

    protected override bool OnBackButtonPressed()
    {
        if ((BindingContext as IBasePageViewModel)?.GoToPreviousCommand is { } command && command.CanExecute(null))
            command.Execute(null);

        return true;
    }

#if WINDOWS

    private void LostFocusHandler(object? sender, EventArgs e)
    {
    }

    private void LoadedHandler(object? sender, EventArgs e)
    {
        selectedBarcode?.Focus();
    }

    private KeyboardAccelerator? _f2Accelerator;
    
    private void TapGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
    {
        if (!_shiftPressed)
            Selector.UnselectAll();
    }
    
    public BarcodeVariable? ShiftSelected { get; set; }

    private void ConfigureShortcuts()
    {
        if (this.ToolbarItems.FirstOrDefault(x => x.StyleId == "New") is { } newButton)
        {
            _f2Accelerator = new()
            {
                Modifiers = Windows.System.VirtualKeyModifiers.None,
                Key = Windows.System.VirtualKey.F2
            };

            _f2Accelerator.Invoked += (accelerator, args) =>
            {
                if (newButton.Command is { } newCommand && newCommand.CanExecute(null))
                    newCommand.Execute(null);
                SetAcceleratorsEnabled(false);
            };

            var parent = CylaLia.Client.Net.MauiProgram.MauiWinUIWindow.Content;
            parent.KeyboardAccelerators.Add(_f2Accelerator);

            SetAcceleratorsEnabled(true);
        }
    }

    private void SetAcceleratorsEnabled(bool enabled)
    {
        if (_f2Accelerator is not null) _f2Accelerator.IsEnabled = enabled;
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
        SetAcceleratorsEnabled(false);
    }

    private void ContentPage_Unloaded(object? sender, EventArgs e)
    {
        SetAcceleratorsEnabled(false);
    }

    private void ContentPage_Loaded(object? sender, EventArgs e)
    {
        ConfigureShortcuts();
        SetAcceleratorsEnabled(true);
    }
#endif
}
