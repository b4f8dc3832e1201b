/*
 * Sets up the calculator page: after the XAML is built, the Loaded handler sets a translated title
 * and binds the unit-of-measure controls and buttons to the view model's properties and commands.
 * The watermark binds to the page itself instead.
 */
using CylaLia.Client.Net.Converters;
using CylaLia.Client.Net.Dto;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.ViewModels.HU;
using Microsoft.Maui.Controls.Shapes;

namespace CylaLia.Client.Net.Views;

public partial class CalculatorPage : ContentPage
{
    public CalculatorPage()
    {
        InitializeComponent();

        this.Loaded += (o,e)  => {            
            Title = AppShell.CurrentShell.Application.Translate("Calculator");
            // Throws InvalidCastException if ViewModel is not a CalculatorViewModel.
            var vm = (CalculatorViewModel)ViewModel;            
            UomConversionResult.SetBinding(Label.TextProperty, new Binding(nameof(CalculatorViewModel.UomConversionResult), source: vm));            
            // TwoWay, so quantity typed into the entry is written back to UoMQty.
            UoMQty.SetBinding(Entry.TextProperty, new Binding(nameof(CalculatorViewModel.UoMQty), BindingMode.TwoWay, source: vm));
            CalculateUoMButton.SetBinding(Button.CommandProperty, new Binding(nameof(CalculatorViewModel.CalculateUoMCommand), source: vm));
            CopyBtn.SetBinding(Button.CommandProperty, new Binding(nameof(CalculatorViewModel.CopyCommand), source: vm));
            AddBtn.SetBinding(Button.CommandProperty, new Binding(nameof(CalculatorViewModel.AddCommand), source: vm));
            BackBtn.SetBinding(Button.CommandProperty, new Binding(nameof(CalculatorViewModel.BackCommand), source: vm));

            Watermark.BindingContext = this;
            // The property name is a string literal, so a rename is not caught at compile time.
            Watermark.SetBinding(Watermarks.WatermarkText, new Binding("CodeAndNameWithCompanyForWatermark", source: this));
        };

        OnPropertyChanged();
    }
}
