/*
 * Builds the barcode decoder editing page in code rather than markup. The page has a header with
 * code and name fields, an enabled switch and buttons, then a list of rules, then a Save and Back
 * footer. Each control is tied by binding paths named after BarcoderDefinitionViewModel members,
 * and these resolve against the page's BindingContext. The page keeps no state of its own, and
 * every action goes through a view model command.
 */
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Models.Queries;
using CylaLia.Client.Net.Templates.Barcodes;
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Shared;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.Input;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderDefinitionsPage : ContentPage
{
    public BarcoderDefinitionsPage()
	{
        InitializeComponent();
        // This is assigned after InitializeComponent, so this layout replaces whatever content the
        // markup part set.
        Content = BuildContent();
    }

    private View BuildContent()
    {
        // Appearing fires every time the page is shown again, so LoadDataCommand runs on each
        // appearance, not just the first.
        var loadBehavior = new EventToCommandBehavior { EventName = nameof(Appearing) };
        loadBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(nameof(BarcoderDefinitionViewModel.LoadDataCommand)));
        // BuildContent adds to the page's own Behaviors, so calling it a second time would attach
        // a second loader.
        Behaviors.Add(loadBehavior);

        var codeEntry = new Entry { Placeholder = "Code" };
        // The dotted path reads Code from the Decoder object, and TwoWay writes typed text back
        // into that same object.
        codeEntry.SetBinding(Entry.TextProperty, new Binding("Decoder.Code", BindingMode.TwoWay));

        var nameEntry = new Entry { Placeholder = "Name" };
        nameEntry.SetBinding(Entry.TextProperty, new Binding("Decoder.Name", BindingMode.TwoWay));

        var variablesButton = new Button { Text = "Variables" };
        variablesButton.SetBinding(Button.CommandProperty, new Binding(nameof(BarcoderDefinitionViewModel.VariablesDefinitionCommand)));

        var testButton = new Button { Text = "Test" };
        testButton.SetBinding(Button.CommandProperty, new Binding(nameof(BarcoderDefinitionViewModel.TestCommand)));

        var enabledSwitch = new Switch();
        enabledSwitch.SetBinding(Switch.IsToggledProperty, new Binding("Decoder.Enabled", BindingMode.TwoWay));

        var rulesView = new CollectionView { SelectionMode = SelectionMode.Single };
        rulesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Decoder.Rules"));
        // TwoWay means tapping a row sets SelectedRule, and changing SelectedRule in the view
        // model highlights the matching row.
        rulesView.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding(nameof(BarcoderDefinitionViewModel.SelectedRule), BindingMode.TwoWay));
        // Each rule is drawn by the page's rule row, with its drag and drop, Edit and Delete.
        rulesView.ItemTemplate = new DataTemplate(LoadDataTemplate);

        var addRuleButton = new Button { Text = "Add rule" };
        addRuleButton.SetBinding(Button.CommandProperty, new Binding(nameof(BarcoderDefinitionViewModel.AddRuleCommand)));

        // Offers every BarcodeRuleTypeEnum member, and the chosen one is written back to
        // SelectedNewRuleType.
        var ruleTypePicker = new Picker { ItemsSource = Enum.GetValues<BarcodeRuleTypeEnum>() };
        ruleTypePicker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(BarcoderDefinitionViewModel.SelectedNewRuleType), BindingMode.TwoWay));

        var saveButton = new Button { Text = "Save" };
        saveButton.SetBinding(Button.CommandProperty, new Binding(nameof(BarcoderDefinitionViewModel.SaveCommand)));

        var backButton = new Button { Text = "Back" };
        backButton.SetBinding(Button.CommandProperty, new Binding(nameof(BarcoderDefinitionViewModel.BackCommand)));

        var header = new VerticalStackLayout
        {
            Spacing = 8,
            Children =
            {
                codeEntry,
                nameEntry,
                new HorizontalStackLayout { Spacing = 8, Children = { variablesButton, testButton } },
                new HorizontalStackLayout { Spacing = 8, Children = { new Label { Text = "Enabled", VerticalOptions = LayoutOptions.Center }, enabledSwitch } },
                new HorizontalStackLayout { Spacing = 8, Children = { ruleTypePicker, addRuleButton } }
            }
        };

        var footer = new HorizontalStackLayout { Spacing = 8, Children = { saveButton, backButton } };

        // The header and footer rows size to their content, while the star row gives the rules
        // list all remaining height and keeps Save and Back at the bottom.
        var grid = new Grid
        {
            Padding = 10,
            RowSpacing = 8,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        // The arguments are column then row, so all three parts share column 0 and stack in rows 0
        // to 2.
        grid.Add(header, 0, 0);
        grid.Add(rulesView, 0, 1);
        grid.Add(footer, 0, 2);

        return grid;
    }
}
