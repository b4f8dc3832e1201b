/*
 * Uses the view model passed to the constructor as the binding context of its compiled XAML, and
 * lets callers set any bindable property on the view to a string.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

using CylaLia.Client.Net.ViewModels;
using UraniumUI.Material.Controls;

namespace CylaLia.Client.Net.Views.Controls;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CT_FormTitleBig : ContentView, ICTFormTitle
{
    public CT_FormTitleViewModel ViewModel { get; set; }
    public CT_FormTitleBig(CT_FormTitleViewModel viewModel)
    {
        InitializeComponent();
        ViewModel = viewModel;
        // This must follow the assignment above, because ViewModel is null until then.
        BindingContext = ViewModel;
    }

    public void CTSetValue(BindableProperty cTNameProperty, string uid)
    {
        SetValue(cTNameProperty, uid);
    }
}
