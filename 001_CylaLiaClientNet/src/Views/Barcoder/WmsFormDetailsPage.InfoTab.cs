/*
 * Builds the visual tree for the form's info tab in code: a styled frame holding a two-column grid
 * whose labels and button bind to properties and a command on the inherited binding context. The
 * grid's only star-sized row holds a collection view of scanning segments, and a second template
 * method renders each segment. Styles and colors are looked up by key, page resources before
 * application resources.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Views.Barcoder
{
    public partial class WmsFormDetailsPage
    {
        private object LoadFormDetailsTemplate()
        {
            // Because the page's own dictionary is checked first, a page-level key overrides an
            // application-level one with the same key. When neither dictionary has the key, the
            // result is null. A key holding a value of another type makes the callers' casts
            // throw.
            object FindResource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var local))
                    return local;
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var global))
                    return global;
                return null;
            }

            var frame = new Frame
            {
                Style = (Style)FindResource("CTFrame"),
                Margin = new Thickness(10)
            };

            var grid = new Grid
            {
                BackgroundColor = (Color)FindResource("BackgroundColor")
            };
            // Two equal star columns split the width in half, with captions in column 0 and values
            // in column 1.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Rows 0 to 2 and row 4 size to their content. Row 3 is star-sized, so the segment
            // list takes all the remaining height.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var transactionCaption = new Label
            {
                Margin = new Thickness(10),
                Text = "Transaction:"
            };
            grid.Add(transactionCaption, 0, 0);

            var transactionValue = new Label
            {
                Margin = new Thickness(10)
            };
            // Binding paths are plain strings resolved at runtime against the binding context, so
            // a misspelled path leaves the label empty instead of failing.
            transactionValue.SetBinding(Label.TextProperty, "WMSTransaction");
            grid.Add(transactionValue, 1, 0);

            var formIdCaption = new Label
            {
                Margin = new Thickness(10),
                Text = "FormId:"
            };
            grid.Add(formIdCaption, 0, 1);

            var formIdValue = new Label
            {
                Margin = new Thickness(10)
            };
            formIdValue.SetBinding(Label.TextProperty, "WMSFormId");
            grid.Add(formIdValue, 1, 1);

            var copyFormIdButton = new Button
            {
                Margin = new Thickness(10),
                Text = "Copy FormId"
            };
            copyFormIdButton.SetBinding(Button.CommandProperty, "CopyWMSFormIdCommand");
            // The button sits in column 1, row 2, directly under the FormId value it copies.
            grid.Add(copyFormIdButton, 1, 2);

            var segments = new CollectionView();
            segments.SetBinding(ItemsView.ItemsSourceProperty, "SupportedScanningSegments");

            var header = new Grid
            {
                BackgroundColor = (Color)FindResource("MainAccentLightBackground")
            };
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerLabel = new Label
            {
                Margin = new Thickness(5),
                Text = "Supported scanning segments",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("LabelGridHighlight")
            };
            header.Add(headerLabel, 0, 0);

            // As the collection view's header, this banner scrolls together with the segment rows.
            segments.Header = header;
            // The template calls LoadScanningSegmentTemplate for each realized item, so every row
            // gets its own Label, with the segment as its binding context.
            segments.ItemTemplate = new DataTemplate(LoadScanningSegmentTemplate);
            grid.Add(segments, 0, 3);
            // Add placed the list at column 0, and spanning two columns stretches it across the
            // full width.
            Grid.SetColumnSpan(segments, 2);

            var debugActionUrl = new Label
            {
                Margin = new Thickness(5)
            };
            debugActionUrl.SetBinding(Label.TextProperty, "DebugFirstScannerActionURL");
            grid.Add(debugActionUrl, 0, 4);
            // The debug label goes in the last auto-sized row and also spans both columns.
            Grid.SetColumnSpan(debugActionUrl, 2);

            frame.Content = grid;
            return frame;
        }

        /// <summary>
        /// One row per supported segment, showing the segment's Value.
        /// </summary>
        private object LoadScanningSegmentTemplate()
        {
            var label = new Label
            {
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center
            };
            // "Value" is resolved against each segment item, not against the page's binding
            // context.
            label.SetBinding(Label.TextProperty, "Value");
            return label;
        }
    }
}
