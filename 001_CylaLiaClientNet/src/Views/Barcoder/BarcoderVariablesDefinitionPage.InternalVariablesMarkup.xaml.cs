/*
 * Builds a page, entirely in C# markup, for editing a list of internal variables: a title, a
 * one-line hint, and a framed list of editable rows with a New button under it. Every action works
 * on a BarcoderVariablesDefinitionViewModel that is expected as the page's BindingContext. The
 * list reads InternalVariablesCollection one way, New binds to NewInternalVariableCommand, and
 * each row's trash button passes that row's item to RemoveInternalVariableCommand. Row entries
 * bind two-way to their item's ID, name, description and value, so edits go straight into the
 * collection's items. Because the list binding is one-way, added or removed rows appear only when
 * the view model changes the collection in a way CollectionView is notified of.
 */
using CommunityToolkit.Maui.Markup;

using CylaLia.Client.Net.ViewModels.Barcoder;
using static CylaLia.Client.Net.Views.Controls.CommonControls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderVariablesDefinitionPage : ContentPage
{
    /// <summary>
    /// The constructor builds the whole visual tree at once and assigns it to Content, so nothing
    /// is created lazily. The style and color lookups in Application.Current.Resources run here,
    /// which means those keys must already be loaded into the application resources before the page
    /// is constructed. A missing key or a value of the wrong type fails at construction rather than
    /// leaving the control unstyled.
    /// </summary>
    public BarcoderVariablesDefinitionPage()
    {
        // The outer grid has three rows. Row 0 is a fixed 35-high title, row 1 is an Auto-sized
        // hint line, and row 2 is Star, so the framed list takes all remaining height. Inside the
        // frame, the list sits in a Star row above an Auto row. This keeps the New button pinned
        // below the list however many items it holds, while the list itself scrolls. The header
        // grid uses column widths Star, Star, 160 and sits on a light accent background.
        Content =
            new Grid
            {
                RowDefinitions =
                    {
                        new RowDefinition { Height = 35 },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star }
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                Children =
                    {
                        new Label()
                            .Row(0).Column(0).Center()
                            .Text("Internal Variables")
                            .Style((Microsoft.Maui.Controls.Style)Application.Current.Resources["LabelGridHighlight"]),
                        new Label()
                            .Row(1).Column(0).Center()
                            .Text("(to use BusinessObject value put '#' before variable name)"),
                        new Frame()
                            .Row(2).Column(0)
                            .CornerRadius(0)
                            .Margins(10,10,10,10)
                            .Style((Microsoft.Maui.Controls.Style)Application.Current.Resources["CTFrame"])
                            .Content(
                                new Grid
                                {
                                    RowDefinitions =
                                    {
                                        new RowDefinition { Height = GridLength.Star },
                                        new RowDefinition { Height = GridLength.Auto }
                                    },
                                    Children = 
                                    {
                                        new CollectionView()
                                            .Row(0).Column(0)
                                            .Bind(CollectionView.ItemsSourceProperty, 
                                                static (BarcoderVariablesDefinitionViewModel viewModel) => viewModel.InternalVariablesCollection, 
                                                BindingMode.OneWay)
                                            .Header(
                                                new Grid
                                                {
                                                    BackgroundColor = (Color)Application.Current.Resources["MainAccentLightBackground"],
                                                    RowDefinitions = {
                                                        new RowDefinition { Height = 35 }
                                                    },
                                                    ColumnDefinitions = {
                                                        new ColumnDefinition { Width = GridLength.Star},
                                                        new ColumnDefinition { Width = GridLength.Star},
                                                        new ColumnDefinition { Width = new GridLength(160)}
                                                    },
                                                    Children = {
                                                        new Label().Text("Name").Margins(5,5,5,5).Column(0).Row(0).Center().Style((Microsoft.Maui.Controls.Style)Application.Current.Resources["LabelGridHighlight"]),
                                                        new Label().Text("Description").Margins(5,5,5,5).Column(1).Row(0).Center().Style((Microsoft.Maui.Controls.Style)Application.Current.Resources["LabelGridHighlight"]),
                                                        new Label().Text("Action").Margins(5,5,5,5).Column(2).Row(0).Center().Style((Microsoft.Maui.Controls.Style)Application.Current.Resources["LabelGridHighlight"])
                                                    }
                                                }
                                            )
                                            .ItemTemplate(new DataTemplate(() =>
                                            {
                                                // Each row template has five columns, while the
                                                // header has three (Star, Star, 160), so row cells
                                                // do not line up one-to-one with the header labels;
                                                // the leading Auto column holds the 40-wide ID
                                                // entry.
                                                var grid =
                                                    new Grid
                                                    {
                                                        ColumnDefinitions = 
                                                        {
                                                            new ColumnDefinition { Width = GridLength.Auto },
                                                            new ColumnDefinition { Width = GridLength.Star },
                                                            new ColumnDefinition { Width = GridLength.Star },
                                                            new ColumnDefinition { Width = new GridLength(150)},
                                                            new ColumnDefinition { Width = GridLength.Auto }
                                                        },
                                                        ColumnSpacing = 5,
                                                        Children =
                                                        {
                                                            new Entry()
                                                                .ColumnStart(0)
                                                                .Width(40)
                                                                .Bind(Entry.TextProperty, "BarcoderVariableID", BindingMode.TwoWay),
                                                            new Entry()
                                                                .ColumnStart(1)
                                                                .Bind(Entry.TextProperty, "BarcoderVariableName", BindingMode.TwoWay),
                                                            new Entry()
                                                                .ColumnStart(2)
                                                                .Bind(Entry.TextProperty, "BarcoderVariableDescription", BindingMode.TwoWay),
                                                            new Entry()
                                                                .ColumnStart(3)
                                                                .Bind(Entry.TextProperty, "BarcoderVariableValue", BindingMode.TwoWay),
                                                            new ImageButton()
                                                                .Column(4)
                                                                .Center()
                                                                .Start()
                                                                .Image(object_trashcan,3,3,2,2)
                                                                .OnClicked((object? sender, EventArgs e) =>
                                                                {
                                                                    // BindingContext here is the page's own context
                                                                    // captured through this, not the row's, and it is
                                                                    // read when the click happens rather than when the
                                                                    // template is built. So the current view model is
                                                                    // used even if the page's context is replaced later.
                                                                    // If the context is anything other than a
                                                                    // BarcoderVariablesDefinitionViewModel, the click
                                                                    // does nothing.
                                                                    if(BindingContext is BarcoderVariablesDefinitionViewModel barcoderVariablesDefinitionViewModel)
                                                                    {
                                                                        // The row item is reached as
                                                                        // sender.Parent.BindingContext, which assumes
                                                                        // the button's parent is the row grid, which
                                                                        // carries the item; changing how the template
                                                                        // is nested changes which object is passed to the
                                                                        // command.
                                                                        if(barcoderVariablesDefinitionViewModel.RemoveInternalVariableCommand.CanExecute(((ImageButton)sender!).Parent!.BindingContext))
                                                                        {
                                                                            // Execute receives the same row item that CanExecute
                                                                            // was asked about, so a command that reports it
                                                                            // cannot run is skipped silently, with no feedback
                                                                            // to the user. Removal itself happens in the view
                                                                            // model. The row disappears from the list only if
                                                                            // the collection reports the change to the
                                                                            // CollectionView.
                                                                            barcoderVariablesDefinitionViewModel.RemoveInternalVariableCommand.Execute(((ImageButton)sender!).Parent!.BindingContext);
                                                                        }
                                                                    }
                                                                },
                                                                scale:1
                                                            )
                                                        }
                                                    };
                                                // CollectionView calls this factory to create the
                                                // controls for each displayed row, so every call
                                                // builds a new grid with its own entries and button,
                                                // and no state is shared between rows.
                                                // CollectionView sets each grid's BindingContext to
                                                // its item. The string paths like
                                                // "BarcoderVariableName" then resolve against that
                                                // item, and a misspelled path leaves the entry blank
                                                // instead of failing.
                                                return grid;
                                            })),
                                        new HorizontalStackLayout()
                                            .Column(0).Row(1)
                                            .Margins(5,5,5,5)
                                            .Children(
                                                new Button()
                                                    .Text("New")
                                                    .Bind(Button.CommandProperty, nameof(BarcoderVariablesDefinitionViewModel.NewInternalVariableCommand))
                                                    .Style((Microsoft.Maui.Controls.Style)Application.Current.Resources["ButtonInverted"])
                                                    .MarginRight(5)
                                                    .MarginLeft(5)
                                            )
                                    }
                                }
                            )
                    }
            };
    }
}
