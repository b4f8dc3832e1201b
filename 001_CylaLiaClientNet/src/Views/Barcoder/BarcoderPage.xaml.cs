/*
 * Sets up the barcoder page: it hands the view model the page's navigation, binds it, loads the
 * XAML and then swaps in tab templates built in code.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;
using UraniumUI.Material.Controls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderPage : ContentPage
{
    public BarcoderPage(BarcoderViewModel _viewModel)
    {
        _viewModel.Navigation = Navigation;
        BindingContext = _viewModel;
        InitializeComponent();

        // The tabs' templates are built in code by the pieces .TabHeader, .DecoderList,
        // .DecoderRow, .AssignmentList and .AssignmentRow.
        var tabView = (TabView)Content;
        // The XAML root must be a TabView with at least two items, or the cast or the indexing
        // below throws.
        tabView.TabHeaderItemTemplate = CreateTabButtonTemplate();
        tabView.Items[0].ContentTemplate = new DataTemplate(LoadDecoderListTemplate);
        tabView.Items[1].ContentTemplate = new DataTemplate(() => CreateAssignmentsLayout(new DataTemplate(() => new AssignmentTemplates.AssignmentRowTemplate().LoadDataTemplate())));
    }

    /// <summary>
    /// Returns whatever LoadDecoderHeaderTemplate builds.
    /// </summary>
    private object CreateDecoderRow() => LoadDecoderHeaderTemplate();
}
