/*
 * Builds the form-details page in code: a title, a three-tab view and a Back button, all spanning
 * a two-column grid. The page's Loaded event runs the view model's InitCommand, and the Back
 * button runs its BackCommand.
 */
using CommunityToolkit.Maui.Behaviors;
using CylaLia.Client.Net.ViewModels.Barcoder;
using UraniumUI.Material.Controls;

namespace CylaLia.Client.Net.Views.Barcoder
{
    public partial class WmsFormDetailsPage : ContentPage
    {
        public WmsFormDetailsPage(WmsFormDetailsViewModel viewModel)
        {
            InitializeComponent();
            // The command bindings made in InitializeComponent take effect only once this context
            // is assigned.
            BindingContext = viewModel;
        }

        /// <summary>
        /// The grid rows are title (auto height), tabs (remaining space) and a fixed 35-unit row
        /// for Back.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "WmsFormDetailsPage";

            var loadedBehavior = new EventToCommandBehavior
            {
                EventName = "Loaded"
            };
            loadedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(WmsFormDetailsViewModel.InitCommand));
            Behaviors.Add(loadedBehavior);

            var grid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["BackgroundColorGrey"]
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10),
                Text = "Current Form Details",
                Style = (Style)Application.Current.Resources["LabelTitle"]
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            Grid.SetColumnSpan(titleLabel, 2);
            grid.Children.Add(titleLabel);

            var tabView = new TabView
            {
                TabHeaderItemTemplate = new DataTemplate(LoadTabHeaderTemplate)
            };
            Grid.SetRow(tabView, 1);
            Grid.SetColumn(tabView, 0);
            Grid.SetColumnSpan(tabView, 2);

            tabView.Items.Add(new TabItem
            {
                Title = "Info",
                ContentTemplate = new DataTemplate(LoadInfoTemplate)
            });
            tabView.Items.Add(new TabItem
            {
                Title = "Business Object",
                ContentTemplate = new DataTemplate(LoadBusinessObjectTemplate)
            });
            tabView.Items.Add(new TabItem
            {
                Title = "Decoder",
                ContentTemplate = new DataTemplate(LoadDecoderTemplate)
            });
            grid.Children.Add(tabView);

            var backButton = new Button
            {
                Text = "Back"
            };
            Grid.SetRow(backButton, 2);
            Grid.SetColumn(backButton, 0);
            Grid.SetColumnSpan(backButton, 2);
            backButton.SetBinding(Button.CommandProperty, nameof(WmsFormDetailsViewModel.BackCommand));
            grid.Children.Add(backButton);

            Content = grid;
        }

        // The pieces build the tabs and the list rows under these names.
        private object LoadTabHeaderTemplate() => new TabHeaderTemplate().LoadDataTemplate();

        private object LoadInfoTemplate() => LoadFormDetailsTemplate();

        private object LoadBusinessObjectTemplate() => LoadPropertiesTemplate();

        private object LoadDecoderTemplate() => CreateDecoderFrame();

        private object LoadPropertyItemTemplate() => CreateBOPropertyTemplate().CreateContent();

        private object CreateOutputItem() => CreateBarcodeVariableTemplate().CreateContent();

        private object CreateErrorItem() => CreateItemTemplate().CreateContent();
    }
}
