/*
 * Wraps a caller-supplied list of views in a new view model and makes that view model the data
 * source for the control's bindings.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;

using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views.Controls;

public partial class CT_WeightScale : ContentView
{
    public CT_WeightScaleViewModel ViewModel;

    public CT_WeightScale(List<View> controlsList)
    {
        InitializeComponent();

        ViewModel = new CT_WeightScaleViewModel(controlsList);
        // Bindings declared in the markup read from this object.
        BindingContext = ViewModel;
    }
}
