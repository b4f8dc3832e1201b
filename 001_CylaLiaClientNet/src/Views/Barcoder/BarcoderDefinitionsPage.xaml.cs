/*
 * Builds, in code, the page for editing one barcode decoder. The page has a header with code, name
 * and an enabled switch, a selectable rules list, and buttons bound to view-model commands.
 * InitializeComponent registers names and adds resources before creating controls, because the
 * rule-row template selector reads its templates from the resources added just before. When the
 * page is loaded, LoadDataCommand receives the decoder name entry as its parameter.
 */
using CommunityToolkit.Maui.Behaviors;
using CylaLia.Client.Net.Converters;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Resources.DataTemplates;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using System.Collections;
namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderDefinitionsPage : ContentPage
{
    public BarcoderDefinitionsPage()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Chains to the parameterless constructor, so every binding already exists when the view model
    /// becomes the context.
    /// </summary>
    public BarcoderDefinitionsPage(BarcoderDefinitionViewModel viewModel) : this()
    {
        BindingContext = viewModel;
    }

    private BarcoderDefinitionsPage defPage;
    private CT_Entry DecoderNameEntry;

    /// <summary>
    /// Rule rows (BarcoderDefinitionsPage.RuleRow); their resources are looked up on this page first.
    /// </summary>
    private object LoadDataTemplate() => new RuleRowTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

    private void InitializeComponent()
    {
        INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("defPage", this);
        StyleId ??= "defPage";

        var decoderNameEntry = new CT_Entry();
        nameScope.RegisterName("DecoderNameEntry", decoderNameEntry);
        decoderNameEntry.StyleId ??= "DecoderNameEntry";

        defPage = this;
        DecoderNameEntry = decoderNameEntry;

        var rulesTemplates = new BarcoderRulesTemplates();

        NavigationPage.SetHasNavigationBar(this, false);
        NavigationPage.SetHasBackButton(this, false);
        Resources.Add(rulesTemplates);

        var rulesTemplateSelector = new BarcoderRulesTemplateSelector
        {
            RegexTemplate = (DataTemplate)GetResource("BarcodeRegex"),
            ReplaceTemplate = (DataTemplate)GetResource("BarcodeReplace"),
            SQLTemplate = (DataTemplate)GetResource("BarcodeSQL"),
            EmptyTemplate = (DataTemplate)GetResource("BarcodeEmpty")
        };
        Resources.Add("RulesTemplateSelector", rulesTemplateSelector);
        Resources.Add("oneItemConverter", new OneItemListConverter());
        Resources.Add("BColorConverter", new BarcoderDragBool2ColorConverter());

        var loadedBehavior = new EventToCommandBehavior
        {
            EventName = "Loaded"
        };
        loadedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("LoadDataCommand"));
        loadedBehavior.CommandParameter = decoderNameEntry;
        Behaviors.Add(loadedBehavior);

        var mainGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(100)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(100))
            }
        };

        var headerGrid = new Grid
        {
            Margin = new Thickness(0, 10, 0, 0),
            RowDefinitions =
            {
                new RowDefinition(new GridLength(45)),
                new RowDefinition(new GridLength(45))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(new GridLength(200)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        Grid.SetRow(headerGrid, 0);
        Grid.SetColumn(headerGrid, 0);
        Grid.SetColumnSpan(headerGrid, 3);

        var codeLabel = new Label
        {
            Text = "Decoder Code",
            Margin = new Thickness(10, 0, 10, 0),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(codeLabel, 0);
        Grid.SetColumn(codeLabel, 0);
        headerGrid.Children.Add(codeLabel);

        var codeEntry = new CT_Entry
        {
            VerticalOptions = LayoutOptions.Center,
            BackgroundColor = (Color)GetResource("BackgroundColor"),
            Margin = new Thickness(0)
        };
        codeEntry.SetBinding(CT_Entry.TextProperty, new Binding("Decoder.Code", BindingMode.TwoWay));
        Grid.SetRow(codeEntry, 0);
        Grid.SetColumn(codeEntry, 1);
        codeEntry.SetValue(CT_Entry.IsReadOnlyProperty, true);
        headerGrid.Children.Add(codeEntry);

        var nameLabel = new Label
        {
            Text = "Decoder Name",
            Margin = new Thickness(10, 0, 10, 0),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(nameLabel, 1);
        Grid.SetColumn(nameLabel, 0);
        headerGrid.Children.Add(nameLabel);

        decoderNameEntry.VerticalOptions = LayoutOptions.Center;
        decoderNameEntry.BackgroundColor = (Color)GetResource("BackgroundColor");
        decoderNameEntry.SetBinding(CT_Entry.TextProperty, new Binding("Decoder.Name", BindingMode.TwoWay));
        Grid.SetRow(decoderNameEntry, 1);
        Grid.SetColumn(decoderNameEntry, 1);
        decoderNameEntry.Margin = new Thickness(0);
        headerGrid.Children.Add(decoderNameEntry);

        var definitionButtons = new HorizontalStackLayout
        {
            Margin = new Thickness(10, 5, 0, 5)
        };
        Grid.SetRow(definitionButtons, 1);
        Grid.SetColumn(definitionButtons, 2);

        var variablesButton = new Button
        {
            Text = "Variables Definition",
            Margin = new Thickness(5, 0, 5, 0),
            Style = (Style)GetResource("ButtonInverted")
        };
        variablesButton.SetBinding(Button.CommandProperty, new Binding("VariablesDefinitionCommand"));
        definitionButtons.Children.Add(variablesButton);

        var testButton = new Button
        {
            Text = "Test",
            Margin = new Thickness(5, 0, 5, 0),
            Style = (Style)GetResource("ButtonInverted")
        };
        testButton.SetBinding(Button.CommandProperty, new Binding("TestCommand"));
        definitionButtons.Children.Add(testButton);
        headerGrid.Children.Add(definitionButtons);

        var enabledLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            Text = "Enabled",
            Margin = new Thickness(0, 0, 10, 0)
        };
        Grid.SetRow(enabledLabel, 0);
        Grid.SetColumn(enabledLabel, 3);
        headerGrid.Children.Add(enabledLabel);

        var enabledSwitch = new Switch
        {
            HorizontalOptions = LayoutOptions.End,
            ThumbColor = (Color)GetResource("MainAccent"),
            Margin = new Thickness(10, 0, 20, 0)
        };
        Grid.SetRow(enabledSwitch, 0);
        Grid.SetColumn(enabledSwitch, 4);
        enabledSwitch.SetBinding(Switch.IsToggledProperty, new Binding("Decoder.Enabled"));
        headerGrid.Children.Add(enabledSwitch);

        mainGrid.Children.Add(headerGrid);

        var rulesFrame = new Frame
        {
            Margin = new Thickness(10),
            Style = (Style)GetResource("CTFrame"),
            CornerRadius = 0
        };
        Grid.SetRow(rulesFrame, 1);
        Grid.SetColumn(rulesFrame, 0);
        Grid.SetColumnSpan(rulesFrame, 3);

        var rulesGrid = new Grid
        {
            Margin = new Thickness(1),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        var rulesView = new CollectionView();
        Grid.SetRow(rulesView, 0);
        Grid.SetColumn(rulesView, 0);
        Grid.SetColumnSpan(rulesView, 4);
        rulesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Decoder.Rules", BindingMode.TwoWay));
        rulesView.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("SelectedRule", BindingMode.TwoWay));
        rulesView.SelectionMode = SelectionMode.Single;

        var rulesHeader = new Grid
        {
            BackgroundColor = (Color)GetResource("MainAccentLightBackground"),
            RowDefinitions =
            {
                new RowDefinition(new GridLength(35))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(45)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        rulesHeader.Children.Add(CreateRulesHeaderLabel("Name", 1, 1));
        rulesHeader.Children.Add(CreateRulesHeaderLabel("Type", 2, 1));
        rulesHeader.Children.Add(CreateRulesHeaderLabel("Enabled", 3, 1));
        rulesHeader.Children.Add(CreateRulesHeaderLabel("Action", 4, 2));
        rulesView.Header = rulesHeader;

        rulesView.ItemTemplate = new DataTemplate(LoadDataTemplate);
        rulesGrid.Children.Add(rulesView);

        var newRulePanel = new HorizontalStackLayout();
        Grid.SetRow(newRulePanel, 1);

        var newRuleButton = new Button
        {
            Text = "New Rule",
            Margin = new Thickness(5),
            Style = (Style)GetResource("ButtonInverted")
        };
        newRuleButton.SetBinding(Button.CommandProperty, new Binding("AddRuleCommand"));
        newRulePanel.Children.Add(newRuleButton);

        var ruleTypePicker = new Picker
        {
            Margin = new Thickness(5),
            Style = (Style)GetResource("PickerBlue")
        };
        var ruleTypes = new EnumBindingSourceExtension
        {
            Type = typeof(BarcodeRuleTypeEnum)
        };
        ruleTypePicker.ItemsSource = (IList)((IMarkupExtension)ruleTypes).ProvideValue(null);
        ruleTypePicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedNewRuleType"));
        newRulePanel.Children.Add(ruleTypePicker);

        rulesGrid.Children.Add(newRulePanel);
        rulesFrame.Content = rulesGrid;
        mainGrid.Children.Add(rulesFrame);

        var footerButtons = new HorizontalStackLayout
        {
            Margin = new Thickness(5)
        };
        Grid.SetRow(footerButtons, 2);
        Grid.SetColumn(footerButtons, 0);
        Grid.SetColumnSpan(footerButtons, 2);

        var saveButton = new Button
        {
            Text = "Add/Update",
            Margin = new Thickness(5),
            Style = (Style)GetResource("ButtonInverted")
        };
        saveButton.SetBinding(Button.CommandProperty, new Binding("SaveCommand"));
        footerButtons.Children.Add(saveButton);

        var backButton = new Button
        {
            Text = "Back",
            Margin = new Thickness(5),
            Style = (Style)GetResource("ButtonInverted")
        };
        backButton.SetBinding(Button.CommandProperty, new Binding("BackCommand"));
        footerButtons.Children.Add(backButton);

        mainGrid.Children.Add(footerButtons);

        Content = mainGrid;
    }

    private Label CreateRulesHeaderLabel(string text, int column, int columnSpan)
    {
        var label = new Label
        {
            Margin = new Thickness(5),
            Text = text,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Style = (Style)GetResource("LabelGridHighlight")
        };
        Grid.SetColumn(label, column);
        Grid.SetRow(label, 0);
        // For example, "Action" spans columns 4 and 5, the last two header columns.
        if (columnSpan > 1)
        {
            Grid.SetColumnSpan(label, columnSpan);
        }
        return label;
    }

    /// <summary>
    /// Searches the page's resources first, then the application's, and returns null when neither
    /// has the key.
    /// </summary>
    private object GetResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        if (Application.Current is not null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }
        return null;
    }
}
