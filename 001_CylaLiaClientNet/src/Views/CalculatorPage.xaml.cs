/*
 * Builds the page's content in code as a tab view with two tabs, whose header and bodies come from
 * data templates, then binds the supplied view model as the page's binding context.
 */
using CylaLia.Client.Net.ViewModels;
using UraniumUI.Material.Controls;

namespace CylaLia.Client.Net.Views;

public partial class CalculatorPage : ContentPage
{
    public CalculatorViewModel ViewModel { get; set; }

    public CalculatorPage(CalculatorViewModel vm)
    {
        InitializeComponent();
        ViewModel = vm;
        // Set after the content exists, so the tab view and its tabs inherit this view model as
        // their binding context.
        BindingContext = vm;
    }

    private void InitializeComponent()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, true);

        var tabView = new TabView
        {
            TabHeaderItemTemplate = new DataTemplate(LoadTabHeader)
        };

        var calculatorTab = new TabItem
        {
            Title = "Calculator",
            ContentTemplate = new DataTemplate(LoadCalculatorContent)
        };
        tabView.Items.Add(calculatorTab);

        var converterTab = new TabItem
        {
            Title = "UoM Converter",
            ContentTemplate = new DataTemplate(LoadConverterContent)
        };
        tabView.Items.Add(converterTab);

        Content = tabView;
    }

    // The pieces build the tab header and the two tab bodies under these names.
    private object LoadTabHeader() => CreateOptionButtonTemplate().CreateContent();

    private object LoadCalculatorContent() => CreateCalculatorTemplate();

    private object LoadConverterContent() => LoadUomCalculatorTemplate();

    /// <summary>
    /// The page itself, the source the converter's unit dropdowns bind through.
    /// </summary>
    private CalculatorPage calc => this;
}
