/*
 * Builds, in code, a page bound to a view model for defining barcoder variables: three tabs for
 * input, internal and output variables, above Save and Back buttons. The internal and output tabs
 * share one list builder, which takes the names of the view model's collection property and its
 * New command.
 */
using CylaLia.Client.Net.Converters;
using CylaLia.Client.Net.ViewModels.Barcoder;
using UraniumUI.Material.Controls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderVariablesDefinitionPage : ContentPage
{
    public BarcoderVariablesDefinitionPage(BarcoderVariablesDefinitionViewModel vm)
    {
        // The property paths passed to SetBinding throughout the page resolve against this view
        // model, which the child controls inherit.
        this.BindingContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// Builds the page in code from its pieces: .TabHeader, .InputVariables (rows
    /// .InputVariableRow), internal and output variables (rows .VariableRow), then Save and Back.
    /// </summary>
    private void InitializeComponent()
    {
        Title = "BarcoderVariablesDefinitionPage";
        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);
        Resources.Add("barConverter", new BarcodeVariableToBoolConverter());

        var tabView = new TabView { TabHeaderItemTemplate = CreateTabButtonTemplate() };
        tabView.Items.Add(new TabItem { Title = "Input Variables", ContentTemplate = new DataTemplate(CreateInputVariablesView) });
        tabView.Items.Add(new TabItem { Title = "Internal Variables", ContentTemplate = new DataTemplate(() => CreateVariablesView("InternalVariablesCollection", "NewInternalVariableCommand")) });
        tabView.Items.Add(new TabItem { Title = "Output Variables", ContentTemplate = new DataTemplate(() => CreateVariablesView("OutputVariablesCollection", "NewOutputVariableCommand")) });

        var buttons = new HorizontalStackLayout { Margin = new Thickness(5) };
        buttons.Add(CreatePageButton("Save", "SaveCommand"));
        buttons.Add(CreatePageButton("Back", "BackCommand"));

        var grid = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto) }
        };
        grid.Add(tabView, 0, 0);
        grid.Add(buttons, 0, 1);
        Content = grid;
    }

    private object CreateInputVariableItem() => ShowVariablesTemplate.CreateContent();

    /// <summary>
    /// Framed list of one kind of variables, with the columns of CreateVariableRowTemplate, and a
    /// New button.
    /// </summary>
    private View CreateVariablesView(string itemsPath, string newCommandPath)
    {
        // Two star columns split whatever width the two fixed 160 columns leave. For example, at
        // 920 wide, each Name and GS1 Code column gets (920 - 320) / 2 = 300.
        var header = new Grid { BackgroundColor = (Color)FindResource("MainAccentLightBackground") };
        header.RowDefinitions.Add(new RowDefinition(new GridLength(35)));
        header.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        header.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        header.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(160)));
        header.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(160)));
        header.Add(CreateHeaderLabel("Name", 0));
        header.Add(CreateHeaderLabel("GS1 Code", 1));
        header.Add(CreateHeaderLabel("Pass to output", 2));
        header.Add(CreateHeaderLabel("Action", 3));

        // As the list's Header, the column titles scroll with the rows.
        var variablesView = new CollectionView { Header = header, ItemTemplate = CreateVariableRowTemplate() };
        // itemsPath names a view model collection, such as "OutputVariablesCollection".
        variablesView.SetBinding(ItemsView.ItemsSourceProperty, itemsPath);

        var newButton = CreatePageButton("New", newCommandPath);
        newButton.HorizontalOptions = LayoutOptions.Start;

        var grid = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto) }
        };
        grid.Add(variablesView, 0, 0);
        grid.Add(newButton, 0, 1);
        return new Frame { Style = (Style)FindResource("CTFrame"), CornerRadius = 0, Margin = new Thickness(10), Content = grid };
    }

    private Button CreatePageButton(string text, string commandPath)
    {
        var button = new Button { Text = text, Margin = new Thickness(5, 0, 5, 0), Style = (Style)FindResource("ButtonInverted") };
        // The command comes from the view model by path, such as "SaveCommand".
        button.SetBinding(Button.CommandProperty, commandPath);
        return button;
    }
}
