/*
 * Builds .NET MAUI DataTemplates for CollectionView rows from display-column descriptions, and
 * routes clicks in those rows to workflow actions. Both templates place visible columns two per
 * row in a Grid, with a star-sized left column and a 140-unit right column. A thin grey separator
 * sits in an extra last row, and the row colors are bound through converters on the item's Header.
 * The advanced template also wraps the grid in a SwipeView and turns Button columns into swipe
 * items or in-row buttons. It tags each clickable element with a command id and parent control
 * name, which OnItemClicked reads back to find and run the matching actions on the current
 * presenter's work item.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Client.Net.UI.AppDescription;

namespace CylaLia.Client.Net.Factory
{
    public static class CollectionViewHelper
    {
        /// <summary>
        /// Shared by every template and handler in this class; OnItemClicked logs missing tags and
        /// failed actions through it.
        /// </summary>
        private static Logger log = LogManager.GetLogger("CollectionViewHelper");

        /// <summary>
        /// Returns a template whose factory builds a fresh Grid for each item. Visible columns fill
        /// cells left to right, two per row. Hidden columns take no cell, so the grid shifts up
        /// rather than leaving gaps. Each label binds through the Header indexer, using the column
        /// alias as key.
        /// </summary>
        public static DataTemplate GeRowTemplate(UI.AppDescription.DisplayColumn[] displayColumns, bool isMultiSelect)
        {

            return new DataTemplate(() =>
            {
                var contentView = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(140, GridUnitType.Absolute) } },
                };

                var rowCollection = new RowDefinitionCollection();
                // Two visible columns share a row, and one extra row holds the separator. With 5
                // visible columns: ceil(5 / 2.0) = 3 label rows, plus 1 = 4 rows.
                var rows = (int)System.Math.Ceiling(displayColumns.Where(x => x.Visible).Count() / 2.0);
                rows++;
                for (int i = 0; i < rows; i++)
                {
                    var rowDef = new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) };
                    rowCollection.Add(rowDef);
                }
                contentView.RowDefinitions = rowCollection;

                // The next free cell. The wrap check runs before a label is placed, so after the
                // loop actualRow is the last row that holds a label, and actualColumn may still be
                // 2.
                var actualRow = 0;
                var actualColumn = 0;
                foreach (var column in displayColumns)
                {
                    if (column.Visible)
                    {
                        // Column 2 does not exist in this grid, so the third, fifth and later
                        // visible columns each start a new row at column 0.
                        if (actualColumn == 2)
                        {
                            actualColumn = 0;
                            actualRow++;
                        }

                        var label = new Label();
                        label.SetBinding(Label.TextProperty, "Header[" + column.Alias + "]");
                        label.SetValue(Grid.ColumnProperty, actualColumn);
                        label.SetValue(Grid.RowProperty, actualRow);
                        // The top-left cell is the row's title. Its text color is bound to the
                        // whole Header object, and the converter is told to pick the
                        // "HighlightedText" color.
                        if (actualRow == 0 && actualColumn == 0)
                        {
                            label.SetDynamicResource(VisualElement.StyleProperty, "LabelGridHighlight");
                            label.SetBinding(Label.TextColorProperty, new Binding
                            {
                                Path = "Header",
                                Converter = new Converters.CTListHeaderToColorConverter(),
                                ConverterParameter = "HighlightedText",
                            });
                            label.Margin = new Thickness(10, 10, 0, 0);
                        }

                        // Right-hand labels are right-aligned. The four margin cases below are
                        // mutually exclusive: outer edges get 10 units of padding, and only the
                        // first row also gets 10 units of padding on top.
                        if (actualColumn != 0)
                        {
                            label.HorizontalTextAlignment = TextAlignment.End;
                        }

                        if (actualRow == 0 && actualColumn != 0)
                        {
                            label.Margin = new Thickness(0, 10, 10, 0);
                        }

                        if (actualRow != 0 && actualColumn == 0)
                        {
                            label.Margin = new Thickness(10, 0, 0, 0);
                        }

                        if (actualRow != 0 && actualColumn != 0)
                        {
                            label.Margin = new Thickness(0, 0, 10, 0);
                        }

                        contentView.Children.Add(label);
                        actualColumn++;
                    }
                }
                // Moves past the last label row into the extra row reserved above. With 5 visible
                // columns, labels fill rows 0 to 2 and the separator lands in row 3.
                actualRow++;
                var lineSeparator = new BoxView();
                lineSeparator.SetValue(Grid.ColumnProperty, 0);
                lineSeparator.SetValue(Grid.ColumnSpanProperty, 2);
                lineSeparator.SetValue(Grid.RowProperty, actualRow);
                lineSeparator.Margin = new Thickness(0, 10, 0, 0);
                // The "as Color" cast yields null if the resource is not a Color.
                lineSeparator.BackgroundColor = Application.Current.Resources["BackgroundColorGrey"] as Color;
                lineSeparator.VerticalOptions = LayoutOptions.Center;
                lineSeparator.HeightRequest = 1;
                contentView.Children.Add(lineSeparator);

                // The background color converter is bound only in single-select mode; with
                // multi-select the grid keeps no background of its own.
                if (!isMultiSelect)
                {
                    contentView.SetBinding(VisualElement.BackgroundColorProperty, new Binding
                    {
                        Path = "Header",
                        Converter = new Converters.CTListHeaderToColorConverter(),
                        ConverterParameter = "Background",
                    });
                }

                return contentView;
            });
        }


        /// <summary>
        /// Like GeRowTemplate, but column layout comes from the first template whose TemplateType
        /// is exactly "standard", compared case-sensitively. If there is none, the factory returns
        /// null for each item. A third, auto-sized column holds buttons placed in the row.
        /// </summary>
        internal static DataTemplate GeRowTemplateAdvanced(UI.AppDescription.DatabindDescription databind, string parentControlName)
        {
            return new DataTemplate(() =>
            {
                var contentView = new SwipeView();
                List<SwipeItem> rightSwipeItems = new List<SwipeItem>();
                List<SwipeItem> leftSwipeItems = new List<SwipeItem>();



                var tmp = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                                                        new ColumnDefinition { Width = new GridLength(140, GridUnitType.Absolute) },
                                                                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) } },
                };

                var rowCollection = new RowDefinitionCollection();


                var template = databind.Templates.Where(x => x.TemplateType.Equals("standard")).FirstOrDefault();

                if (template == null)
                {
                    return null;
                }
                // Counts every visible column, including Button columns and those with HideOnMaui
                // set. The grid can therefore have more rows than it has labels. For example, 3
                // visible columns of which one is a button give ceil(1.5) + 1 = 3 rows.
                var rows = (int)System.Math.Ceiling(template.DisplayColumns.Where(x => x.Visible).Count() / 2.0);
                rows++;
                for (int i = 0; i < rows; i++)
                {
                    var rowDef = new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) };
                    rowCollection.Add(rowDef);
                }
                tmp.RowDefinitions = rowCollection;

                var actualRow = 0;
                var actualColumn = 0;

                // The Visible test is already done by Where, so the inner check only adds
                // HideOnMaui. Columns hidden this way take no cell.
                foreach (var column in template.DisplayColumns.Where(x => x.Visible))
                {
                    if (column.Visible && !column.HideOnMaui)
                    {
                        if (actualColumn == 2)
                        {
                            actualColumn = 0;
                            actualRow++;
                        }

                        // Same cell placement and margins as the simple template. The title color
                        // here is bound to the "CTListTemplate" entry of Header rather than to
                        // Header as a whole, and it uses a different converter.
                        if (column.ColumnType == DisplayColumnType.Standard)
                        {
                            var label = new Label();
                            label.SetBinding(Label.TextProperty, "Header[" + column.Alias + "]");
                            label.SetValue(Grid.ColumnProperty, actualColumn);
                            label.SetValue(Grid.RowProperty, actualRow);
                            if (actualRow == 0 && actualColumn == 0)
                            {
                                label.SetDynamicResource(VisualElement.StyleProperty, "LabelGridHighlight");
                                label.SetBinding(Label.TextColorProperty, new Binding
                                {
                                    Path = "Header[CTListTemplate]",
                                    Converter = new Converters.CTListTemplateToColorConverter(),
                                    ConverterParameter = "HighlightedText",
                                });
                                label.Margin = new Thickness(10, 10, 0, 0);
                            }

                            if (actualColumn != 0)
                            {
                                label.HorizontalTextAlignment = TextAlignment.End;
                            }

                            if (actualRow == 0 && actualColumn != 0)
                            {
                                label.Margin = new Thickness(0, 10, 10, 0);
                            }

                            if (actualRow != 0 && actualColumn == 0)
                            {
                                label.Margin = new Thickness(10, 0, 0, 0);
                            }

                            if (actualRow != 0 && actualColumn != 0)
                            {
                                label.Margin = new Thickness(0, 0, 10, 0);
                            }

                            tmp.Children.Add(label);

                        }

                        // Place decides where a button goes. "SwipeLeft" and "SwipeRight", matched
                        // case-insensitively, become swipe items. "Row" becomes a Button in column
                        // 2, and a null or empty Place falls back to a left swipe item. Any other
                        // Place value creates nothing.
                        if (column.ColumnType == DisplayColumnType.Button)
                        {
                            if (!string.IsNullOrEmpty(column.Place))
                            {
                                if (column.Place.Equals("SwipeLeft", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    var item = new SwipeItem();
                                    item.Text = column.Header;
                                    item.IconImageSource = column.ImageSource;
                                    item.BackgroundColor = Application.Current.Resources["MainAccentLightBackground"] as Color;
                                    // These two attached values are the only link between the
                                    // element and its action. OnItemClicked reads them back to
                                    // pick the work item list and the action id.
                                    item.SetValue(Views.Controls.CTControl.CTCommandIdProperty, column.CommandId);
                                    item.SetValue(Views.Controls.CTControl.CTParentControlNameProperty, parentControlName);
                                    item.Invoked += OnItemClicked;
                                    leftSwipeItems.Add(item);
                                }
                                else if (column.Place.Equals("SwipeRight", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    var item = new SwipeItem();
                                    item.Text = column.Header;
                                    item.IconImageSource = column.ImageSource;
                                    item.BackgroundColor = Application.Current.Resources["MainAccentLightBackground"] as Color;
                                    item.SetValue(Views.Controls.CTControl.CTCommandIdProperty, column.CommandId);
                                    item.SetValue(Views.Controls.CTControl.CTParentControlNameProperty, parentControlName);
                                    item.Invoked += OnItemClicked;
                                    rightSwipeItems.Add(item);
                                }
                                else if (column.Place.Equals("Row", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    var button = new Button();

                                    button.Text = column.Header;
                                    button.Margin = new Thickness(2, 2, 2, 2);
                                    button.SetValue(Views.Controls.CTControl.CTCommandIdProperty, column.CommandId);
                                    button.SetValue(Views.Controls.CTControl.CTParentControlNameProperty, parentControlName);
                                    button.Clicked += OnItemClicked;

                                    button.SetValue(Grid.ColumnProperty, 2);
                                    // The button's row comes from the description's RowNr, not
                                    // from the cell counter. Its grid cell is therefore chosen
                                    // independently of where the labels went.
                                    button.SetValue(Grid.RowProperty, column.RowNr);

                                    tmp.Children.Add(button);
                                }
                            }
                            else
                            {
                                var item = new SwipeItem();
                                item.Text = column.Header;
                                item.IconImageSource = column.ImageSource;
                                item.BackgroundColor = Application.Current.Resources["MainAccentLightBackground"] as Color;
                                item.SetValue(Views.Controls.CTControl.CTCommandIdProperty, column.CommandId);
                                item.SetValue(Views.Controls.CTControl.CTParentControlNameProperty, parentControlName);
                                item.Invoked += OnItemClicked;
                                leftSwipeItems.Add(item);
                            }
                        }

                        // Advances for every non-hidden column, buttons included. A Button column
                        // therefore uses up a label cell even when it ends up as a swipe item or
                        // in column 2.
                        actualColumn++;
                    }
                }
                actualRow++;
                var lineSeparator = new BoxView();
                lineSeparator.SetValue(Grid.ColumnProperty, 0);
                // The separator spans only the two label columns, not the button column.
                lineSeparator.SetValue(Grid.ColumnSpanProperty, 2);
                lineSeparator.SetValue(Grid.RowProperty, actualRow);
                lineSeparator.Margin = new Thickness(0, 10, 0, 0);
                lineSeparator.BackgroundColor = Application.Current.Resources["BackgroundColorGrey"] as Color;
                lineSeparator.VerticalOptions = LayoutOptions.Center;
                lineSeparator.HeightRequest = 1;
                tmp.Children.Add(lineSeparator);

                // A tap anywhere on the grid runs the fixed command id "rowClickAction" against
                // the same parent control. The handler gets the Grid as its sender.
                var itemRec = new TapGestureRecognizer();
                itemRec.Tapped += OnItemClicked;

                tmp.SetValue(Views.Controls.CTControl.CTCommandIdProperty, "rowClickAction");
                tmp.SetValue(Views.Controls.CTControl.CTParentControlNameProperty, parentControlName);

                tmp.GestureRecognizers.Add(itemRec);
                // Unlike the simple template, the background is always bound here, with no
                // multi-select check.
                tmp.SetBinding(VisualElement.BackgroundColorProperty, new Binding
                {
                    Path = "Header[CTListTemplate]",
                    Converter = new Converters.CTListTemplateToColorConverter(),
                    ConverterParameter = "Background",
                });

                contentView.Content = tmp;
                // The SwipeView's own background shows behind the row grid and its swipe items.
                contentView.BackgroundColor = Application.Current.Resources["BackgroundColor"] as Color;

                if (leftSwipeItems.Count > 0)
                {
                    // The item lists are reversed before assignment, so each SwipeItems collection
                    // holds its items in the reverse of their description order.
                    leftSwipeItems.Reverse();
                    contentView.LeftItems = new SwipeItems(leftSwipeItems);
                }

                if (rightSwipeItems.Count > 0)
                {
                    rightSwipeItems.Reverse();
                    contentView.RightItems = new SwipeItems(rightSwipeItems);
                }

                return contentView;
            }
            );
        }

        /// <summary>
        /// One async void handler shared by Button.Clicked, SwipeItem.Invoked and the row's
        /// TapGestureRecognizer.Tapped. The sender's type selects which branch reads the tags.
        /// Anything it does not catch escapes to the caller's synchronization context rather than
        /// to a caller.
        /// </summary>
        private async static void OnItemClicked(object sender, EventArgs e)
        {
            var CommandId = string.Empty;
            var parentControlName = string.Empty;
            object sdr = null;

            // Each branch reads the command id and parent name, then climbs the visual tree.
            // Because of the do-while, it starts from the sender's grandparent and stops at the
            // first CT_CollectionView, which then becomes the sender passed to the actions.
            if (sender is Button)
            {
                CommandId = (sender as Button).GetValue(Views.Controls.CTControl.CTCommandIdProperty).ToString();
                parentControlName = (sender as Button).GetValue(Views.Controls.CTControl.CTParentControlNameProperty).ToString();

                sdr = (sender as Button).Parent;
                do
                {
                    sdr = (sdr as Element).Parent;
                } while (!(sdr is Views.Controls.CT_CollectionView));
            }

            if (sender is SwipeItem)
            {
                CommandId = (sender as SwipeItem).GetValue(Views.Controls.CTControl.CTCommandIdProperty).ToString();
                parentControlName = (sender as SwipeItem).GetValue(Views.Controls.CTControl.CTParentControlNameProperty).ToString();

                sdr = (sender as SwipeItem).Parent;
                do
                {
                    sdr = (sdr as Element).Parent;
                } while (!(sdr is Views.Controls.CT_CollectionView));
            }

            if (sender is Grid)
            {
                CommandId = (sender as Grid).GetValue(Views.Controls.CTControl.CTCommandIdProperty).ToString();
                parentControlName = (sender as Grid).GetValue(Views.Controls.CTControl.CTParentControlNameProperty).ToString();

                sdr = (sender as Grid).Parent;
                do
                {
                    sdr = (sdr as Element).Parent;
                } while (!(sdr is Views.Controls.CT_CollectionView));
            }

            // A sender of any other type leaves both values empty, so the handler logs and returns
            // here without running anything.
            if (string.IsNullOrEmpty(parentControlName))
            {
                log.Error("parentControlName null");
                return;
            }

            if (string.IsNullOrEmpty(CommandId))
            {
                log.Error("commandId null");
                return;
            }

            // Services come from the Splat locator. The work item is looked up under the current
            // presenter's Uid, so actions always resolve against whichever workflow is presented
            // at click time.
            var MessageDialog = Splat.Locator.Current.GetService<Dialogs.IMessage>();

            var presenter = Splat.Locator.Current.GetService<Actions.WorkflowsService>().Presenter;
            var workitem = Splat.Locator.Current.GetService<Workitems.WorkflowWorkItem>(presenter.Uid);
            // Only the action lookup and execution are guarded; a failure to resolve the services
            // above is not caught here.
            try
            {
                // The parent control's actions are filtered by id, ignoring case. If none match,
                // an empty list is still handed to HandleActions. Numeric up-down controls are
                // unfocused before the actions run.
                var actions = workitem.Get(parentControlName).Where(x => x.Id.Equals(CommandId, StringComparison.InvariantCultureIgnoreCase)).ToList();
                Presenters.WorkflowPresenter.UnfocusNumericUpDownControl();
                await presenter.HandleActions(sdr, MessageDialog, actions);
            }

            catch (System.Net.WebException wex)
            {
                try
                {
                    log.Error("Error on request:");
                    log.Error(wex);
                    var responseText = wex.Message;

                    if (wex.Response != null)
                    {
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(wex.Response.GetResponseStream()))
                        {
                            responseText = reader.ReadToEnd();
                        }

                        wex.Response.Close();
                    }

                    log.Error(responseText);
                    await MessageDialog.ShowMessageWindow("Error", responseText, "OK");
                }
                catch (Exception ex)
                {
                    log.Error(ex, wex.Message);
                }
            }
            catch (Exceptions.PropertyNotSetException)
            {
                await MessageDialog.ShowMessageWindow("Error", "Required fields are empty", "OK");

            }
            catch (Exception ex)
            {
                log.Error(ex, ex.Message);
                await MessageDialog.ShowMessageWindow("Error", ex.Message, "OK");
            }
        }

    }
}
