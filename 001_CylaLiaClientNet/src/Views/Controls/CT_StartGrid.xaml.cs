/*
 * A content view that builds its view model from the given items, submenu flag and business item,
 * then uses it as its binding context.
 */
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.ViewModels.Details;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Controls;

public partial class CT_StartGrid : ContentView
{
    public CT_StartGridViewModel ViewModel;

    public CT_StartGrid(Item[] items, bool isSubmenu, BusinessItem bi)
    {
        InitializeComponent();
        ViewModel = new CT_StartGridViewModel(items, isSubmenu, bi);
        // Any bindings in this view now resolve against the view model built just above.
        BindingContext = ViewModel;
    }
}
