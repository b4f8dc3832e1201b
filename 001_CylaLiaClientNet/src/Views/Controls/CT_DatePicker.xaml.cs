/*
 * Date picker that makes its own view model its binding context and sets the surrounding frame's
 * border to the "MainAccent" resource while the inner picker has focus, and to "ControlBorder"
 * after it loses focus.
 */
using CylaLia.Client.Net.Converters;
using CylaLia.Client.Net.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CylaLia.Client.Net.Views.Controls;

public partial class CT_DatePicker : ContentView
{
    public CT_DatePickerViewModel ViewModel{ get; internal set; }

    public CT_DatePicker()
    {	
        InitializeComponent();
        ViewModel = new();
        this.BindingContext = ViewModel;
        dp.Focused += OnFocused;
        dp.Unfocused += OnUnFocused;
    }

    void OnFocused(object sender, FocusEventArgs e)
    {
        // A dynamic resource keeps the border following later changes to that resource, such as a
        // theme switch.
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "MainAccent");
    }

    void OnUnFocused(object sender, FocusEventArgs e)
    {
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "ControlBorder");
    }

}
