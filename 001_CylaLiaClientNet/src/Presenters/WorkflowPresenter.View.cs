/*
 * Builds the controls of the workflow's current step and moves values both ways between them and
 * the business item. GetCurrentView clears the work item, creates controls through ControlFactory
 * from cloned step items, registers each item's actions under its Uid and hooks taps to
 * RunControlActions. LoadToView then fills the controls listed by MainPageController from the
 * item's Header and child collections, and LoadFromCurrentView writes them back, checking required
 * fields. HandleRemoteAction calls GetCurrentView and then LoadToView, and MainPageController is
 * resolved from Splat on each use.
 */
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Datasources;
using CylaLia.Client.Net.Exceptions;
using CylaLia.Client.Net.Factory;
using CylaLia.Client.Net.Factory.Mappers;
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.ViewModels.Details;
using CylaLia.Client.Net.Views;
using CylaLia.Client.Net.Views.Controls;
using CylaLia.Client.Net.WeightScale;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Splat;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace CylaLia.Client.Net.Presenters
{
    /// <summary>
    /// Drawing a step and moving values between its controls and the workflow's business item.
    /// All of it runs on the UI thread.
    /// </summary>
    public partial class WorkflowPresenter
    {
        /// <summary>
        /// A plain flag with no side effects; being virtual, a subclass can override it.
        /// </summary>
        public virtual bool ForwardAllowed
        {
            get { return m_forwardAllowed; }
            set { m_forwardAllowed = value; }
        }

        public virtual bool BackwardAllowed
        {
            get { return m_backwardAllowed; }
            set { m_backwardAllowed = value; }
        }

        /// <summary>
        /// Resolved from Splat on every access rather than cached, so a newly registered controller
        /// is picked up; it is null when none is registered, which the static helpers below allow
        /// for with ?.
        /// </summary>
        private static MainPageController PageController => Locator.Current.GetService<MainPageController>();

        /// <summary>
        /// Builds the current step: header (title, expander, signature, weight scale), the controls
        /// in the workspace (items sharing a line go into one row grid), and the bottom bar. Every
        /// control's actions are registered in the work item under its Uid. A workflow whose name
        /// contains "Menu" is a submenu and is drawn as a start grid.
        /// </summary>
        public virtual void GetCurrentView()
        {
            var workflow = WorkflowService.Workflow;
            var bi = workflow.DataBinding?.Object;
            // The items are cloned, so the helper and factory work on separate objects from those
            // held in the step description.
            var items = (workflow.Steps[workflow.CurrentStep].Items ?? Array.Empty<Item>()).Select(i => (Item)i.Clone()).ToList();
            var workspace = WorkflowService.Workspace;
            // Actions of the previous step are dropped before this step registers its own.
            WorkItem?.Items.Clear();

            // The match ignores case and may fall anywhere in the name, so "MainMenu" and
            // "menuPick" both count; a submenu skips the bottom bar and tooltip buttons.
            if (workflow.Name != null && workflow.Name.Contains("Menu", StringComparison.InvariantCultureIgnoreCase))
            {
                PageController.ClearAllAndHide();
                var startGrid = new CT_StartGrid(items.ToArray(), true, bi);
                startGrid.ViewModel.BuildSections();
                workspace.Children.Add(startGrid);
                return;
            }

            var helper = new MauiWorkflowHelper(items);
            helper.Process();
            // The title comes from the TitleInfo header field; with no business item it is null.
            helper.AddNewTitleControl(bi?.Header[MauiWorkflowHelper.TitleInfoPropertyName]?.ToString());

            var rowGrids = new Dictionary<Guid, Grid>();
            // Items are placed by Top, then Left: one at Top 10, Left 50 comes after Top 10, Left
            // 0 and before Top 20, Left 0. A row grid is therefore added to the workspace where
            // its first item falls in this order.
            foreach (var item in helper.GetProcessedItems().OrderBy(i => i.Top).ThenBy(i => i.Left).ToList())
            {
                // An item the factory builds no control for is skipped entirely, so its actions
                // are not registered either.
                var control = ControlFactory.CreateControl(item, bi);
                if (control == null)
                    continue;
                RegisterActions(item);
                HookEvents(control, item, helper);

                // Expander and signature go into the header area through the helper, not into the
                // workspace.
                if (control is CT_Expander expander)
                {
                    helper.AddCT_ExpanderControl(expander);
                    continue;
                }
                if (control is CT_DocSignature signature)
                {
                    helper.AddCTDocSignatureControl(signature);
                    continue;
                }
                var row = helper.ControlRowsList.FirstOrDefault(r => r.Item == item);
                // No row entry means the item is alone on its line and is added directly.
                if (row == null)
                {
                    workspace.Children.Add(control);
                    continue;
                }
                // The first item of a row creates its grid; later items with the same RowId share
                // it, each at its own Row and Column.
                if (!rowGrids.TryGetValue(row.RowId, out var grid))
                {
                    grid = ControlFactory.CreateGridForGrouppedControls(row);
                    rowGrids[row.RowId] = grid;
                    workspace.Children.Add(grid);
                }
                Grid.SetRow(control, row.Row);
                Grid.SetColumn(control, row.Column);
                grid.Children.Add(control);
            }

            // The scale writes into the step's numeric fields, so it is only shown where there are
            // some.
            if (WeightScaleSettings.Manager.WeightScaleEnabled && items.Any(i => i.Type == 13))
            {
                // The scale receives every control the helper holds, including those created in
                // the loop above.
                helper.AddWeightScaleControl(new CT_WeightScale(helper.GetAllControls()));
            }

            if (helper.IsBottomBarPresent)
            {
                var barRow = new BottomBarDataRow();
                // Buttons run left to right by Left; the title is the translated MauiText, or the
                // icon's default label when there is none.
                foreach (var button in helper.BottomButtons.OrderBy(b => b.Left))
                {
                    var icon = IconsMapper.Manager.GetIconButtonData(button);
                    var title = string.IsNullOrEmpty(button.Specyfic?.MauiText) ? icon.LabelText : Translator.CurrentTranslator.Translate(button.Specyfic.MauiText);
                    if (button.MauiHighlightedItem)
                        barRow.AddHighlightedItem(button.Uid, title, icon.IconFileName);
                    else
                        barRow.AddItem(button.Uid, title, icon.IconFileName);
                    // Registered under the button's Uid so its actions can be looked up by that
                    // name like any other control's.
                    RegisterActions(button);
                }
                helper.SetBottomBarDataRow(barRow);
            }

            // The tooltip bar holds the workflow's own buttons; the expander opens and closes it.
            var toolTips = PageController.GetToolTipButtons(workflow.ToolTips ?? Array.Empty<Item>());
            foreach (var row in toolTips)
            {
                var icon = IconsMapper.Manager.GetIconButtonData(row.Item);
                var button = new CT_ImageButtonWithLabel { TitleText = string.IsNullOrEmpty(row.Item.Specyfic?.MauiText) ? icon.LabelText : Translator.CurrentTranslator.Translate(row.Item.Specyfic.MauiText), Image = icon.IconFileName };
                // The lambda captures row, so each button runs the actions of its own item.
                button.OnClick += (s, e) => RunControlActions(s, row.Item.Uid);
                RegisterActions(row.Item);
                PageController.AddToolTipButton(button, row.Column);
            }
            // The column count comes from the first tooltip row; with no tooltips it is 0.
            PageController.SetToolTipGridColumns(toolTips.FirstOrDefault()?.MaxColumns ?? 0);
        }

        /// <summary>
        /// A list also answers for its row commands and swipe items (DisplayColumn actions).
        /// </summary>
        private void RegisterActions(Item item)
        {
            // Gathers the item's own actions plus those of its display columns and of every
            // template's display columns. A list with two actions and one template column carrying
            // one action registers three under its Uid; an item with none registers an empty list.
            var actions = new List<ActionDescription>();
            if (item.Specyfic?.Actions != null)
                actions.AddRange(item.Specyfic.Actions);
            var databind = item.Specyfic?.Databind;
            if (databind != null)
            {
                var columns = (databind.DisplayColumns ?? Array.Empty<DisplayColumn>())
                    .Concat((databind.Templates ?? Array.Empty<Template>()).SelectMany(t => t.DisplayColumns ?? Array.Empty<DisplayColumn>()));
                actions.AddRange(columns.Where(c => c.Actions != null).SelectMany(c => c.Actions));
            }
            WorkItem?.Add(item.Uid, actions);
        }

        private void HookEvents(View control, Item item, MauiWorkflowHelper helper)
        {
            // The guarded ImageButton case must precede the general one, otherwise the calculator
            // button would run its actions instead of opening the calculator.
            switch (control)
            {
                case CT_ButtonWithFrame buttonWithFrame:
                    buttonWithFrame.OnButtonClicked += (s, e) => RunControlActions(s, item.Uid);
                    break;
                case Button button:
                    button.Clicked += (s, e) => RunControlActions(s, item.Uid);
                    break;
                case ImageButton calculatorButton when item.Uid == "btnCalculator":
                    calculatorButton.Clicked += (s, e) => OpenCalculator();
                    break;
                case ImageButton imageButton:
                    imageButton.Clicked += (s, e) => RunControlActions(s, item.Uid);
                    break;
                case CT_Expander expander:
                    // The tooltip bar is toggled before the expander's own actions run.
                    expander.OnClick += (s, e) =>
                    {
                        PageController.ToggleToolTipVisibility();
                        RunControlActions(s, item.Uid);
                    };
                    break;
                case CT_ImageButtonWithLabel imageButtonWithLabel:
                    imageButtonWithLabel.OnClick += (s, e) => RunControlActions(s, item.Uid);
                    break;
                case CT_CollectionView list:
                    if (helper.IsFilterPresent)
                        list.SetFilterTextBoxName(helper.FilterTextBoxName);
                    list.OnFilterTextChanged += (s, e) => FilterList(list, (s as Entry)?.Text);
                    // Rows drawn from a template run "rowClickAction" on tap (CollectionViewHelper);
                    // plain rows run it when selected.
                    if (item.Specyfic.Databind.Templates == null && !item.Specyfic.Databind.MultiSelect)
                        list.OnSelectionChanged += (s, e) =>
                        {
                            if (list.GetSelectedItemsCount() > 0)
                                RunControlActions(list, item.Uid, "rowClickAction");
                        };
                    break;
            }
        }

        /// <summary>
        /// The calculator beside the quantity (the lblQty, tbxQty, btnCalculator row), opened modally
        /// with the units of the item's code; Copy sets the quantity, Add adds to it.
        /// </summary>
        private async void OpenCalculator()
        {
            var bi = WorkflowService.Workflow.DataBinding?.Object;
            // The item code and units come from the business item's header; without a business
            // item they stay null.
            var vm = new CalculatorViewModel
            {
                ItemCode = bi?.Header["ItemCode"]?.ToString(),
                UomType = bi?.Header["UomType"]?.ToString(),
                ItemUomCode = bi?.Header["UomCode"]?.ToString(),
                QtyPropertyName = "tbxQty",
                RefreshQuantity = (value, operation, name) => MainThread.InvokeOnMainThreadAsync(() =>
                {
                    var qty = PageController.GetAllControls().OfType<ICT_NumericUpDown>().FirstOrDefault(c => name.Equals(((View)c).GetValue(CTControl.CTNameProperty)?.ToString(), StringComparison.InvariantCultureIgnoreCase));
                    if (qty != null)
                        qty.ViewModel.Value = (operation == CalculatorOperationAfterCloseEnum.Add ? qty.ViewModel.Value : 0) + (decimal)value;
                }),
            };
            // The units are loaded off the UI thread before the modal page is pushed.
            await Task.Run(vm.LoadUoMData);
            await Locator.Current.GetService<INavigation>().PushModalAsync(new CalculatorPage(vm));
        }

        /// <summary>
        /// Narrows the list to rows whose display columns contain the text, then reloads it.
        /// </summary>
        private void FilterList(CT_CollectionView list, string text)
        {
            var connector = list.ViewModel.DataConnector;
            // Only remote and local sources carry query parameters; any other source leaves the
            // list unfiltered.
            Dictionary<string, object> queryParams = (connector as RemoteDataSource)?.QueryParams ?? (connector as LocalDataSource)?.QueryParams;
            if (queryParams == null)
                return;
            // Every mapped column gets the same text: Mapping ["ItemCode","Name"] with "AB" sets
            // both to "AB"; empty text leaves the parameters cleared, so the whole list is
            // reloaded.
            queryParams.Clear();
            if (!string.IsNullOrEmpty(text))
            {
                foreach (var column in connector.Mapping ?? Array.Empty<string>())
                    queryParams[column] = text;
            }
            if (connector is RemoteDataSource)
                list.LoadData();
            else
                list.LoadLocalData();
        }

        /// <summary>
        /// Shows the business item in the step's controls: header-bound controls get their field,
        /// lists and pickers get their data source (remote by url, or a child collection of the
        /// item named by DatasourceId) and their selection.
        /// </summary>
        public virtual void LoadToView(int step)
        {
            var workflow = WorkflowService.Workflow;
            var bi = workflow.DataBinding?.Object;
            var items = workflow.Steps[step].Items ?? Array.Empty<Item>();
            foreach (var control in PageController.GetAllControls())
            {
                var name = control.GetValue(CTControl.CTNameProperty)?.ToString();
                // Controls are matched to step items by Uid, ignoring case; controls with no
                // databind are left untouched.
                var databind = items.FirstOrDefault(i => i.Uid.Equals(name, StringComparison.InvariantCultureIgnoreCase))?.Specyfic?.Databind;
                if (databind == null)
                    continue;
                // Header-bound needs both DatasourceId "Header" and a BindField; only then is a
                // value read from the header.
                var headerBound = bi != null && !string.IsNullOrEmpty(databind.BindField)
                    && string.Equals(databind.DatasourceId, "Header", StringComparison.InvariantCultureIgnoreCase);
                object value = headerBound ? bi.Header[databind.BindField] : null;

                if (control is CT_CollectionView list)
                {
                    LoadList(list, databind, bi);
                    if (headerBound && !string.IsNullOrEmpty(value?.ToString()))
                    {
                        if (list.GetMainControl.SelectionMode == SelectionMode.Single)
                            SelectRow(list, value.ToString());
                        else
                            foreach (var id in value.ToString().Split(';'))
                                list.SetSelectionForRow(id);
                    }
                    continue;
                }
                if (control is CT_Picker picker)
                {
                    // The picker always gets a fresh remote source from the databind Url and is
                    // loaded, but takes a value only when header-bound.
                    picker.DataConnector = new AcbRemoteDataSource(databind.Url, GetColumns(databind), GetColumns(databind));
                    picker.LoadData();
                    if (headerBound)
                        picker.Value = value?.ToString();
                    continue;
                }
                // The remaining control kinds show nothing unless bound to a header field.
                if (!headerBound)
                    continue;
                switch (control)
                {
                    case CT_Entry entry:
                        entry.Text = value?.ToString();
                        break;
                    case CT_Editor editor:
                        editor.Text = value?.ToString();
                        break;
                    case Label label:
                        label.Text = value?.ToString();
                        break;
                    case CT_Expander expander:
                        expander.Value = value?.ToString();
                        break;
                    case ICT_NumericUpDown numeric:
                        // The value is read with the invariant culture, so 12.5 round-trips as
                        // "12.5"; a value that does not parse leaves the control as it was.
                        if (decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out var number))
                            numeric.ViewModel.Value = number;
                        break;
                    case CT_DatePicker datePicker:
                        // Accepts a stored DateTime or a string parsed with the invariant culture;
                        // anything else leaves the picker unchanged.
                        if (value is DateTime date || DateTime.TryParse(value?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                            datePicker.ViewModel.Value = date;
                        break;
                }
            }
        }

        private void LoadList(CT_CollectionView list, DatabindDescription databind, BusinessItem bi)
        {
            var columns = GetColumns(databind);
            if (string.Equals(databind.Type, "remote", StringComparison.InvariantCultureIgnoreCase))
            {
                // A remote list passes BindField to its source; any UrlContent is filled into a
                // placeholder item before the first load.
                var source = new RemoteDataSource(databind.Url, columns, columns, databind.BindField);
                if (!string.IsNullOrEmpty(databind.UrlContent))
                {
                    source.Urlcontent = new BusinessItemPlaceholder();
                    WorkflowService.ProcessUrlContentForList(databind.UrlContent, source.Urlcontent);
                }
                list.ViewModel.DataConnector = source;
                list.LoadData();
            }
            else
            {
                // A local list reads the business item's child collection whose Id equals
                // DatasourceId, ignoring case.
                var child = bi?.Childs?.FirstOrDefault(c => string.Equals(c.Id, databind.DatasourceId, StringComparison.InvariantCultureIgnoreCase));
                list.ViewModel.DataConnector = new LocalDataSource(child, columns, columns);
                list.LoadLocalData();
            }
        }

        /// <summary>
        /// A single-select list shows its value as its SelectedItem, the one its value is read from;
        /// a remote list loads its next pages until the row is there.
        /// </summary>
        private static void SelectRow(CT_CollectionView list, string id)
        {
            var view = list.GetMainControl;
            list.SetSelectionForRow(id);
            // Pages are pulled until the row is selected or the remote source has no more; a row
            // on page three takes two MoveNext calls. A local source gets a single attempt.
            while (view.SelectedItems.Count == 0 && list.ViewModel.DataConnector is RemoteDataSource remote && remote.MoveNext())
                list.SetSelectionForRow(id);
            // The selection is moved to SelectedItem and SelectedItems emptied, leaving the list
            // in single-selection form.
            view.SelectedItem = view.SelectedItems.FirstOrDefault();
            view.SelectedItems.Clear();
        }

        /// <summary>
        /// The aliases of the visible display columns (of the standard template when there is one).
        /// </summary>
        private static string[] GetColumns(DatabindDescription databind)
        {
            // The template type must be exactly "standard" (case-sensitive); otherwise the
            // databind's own display columns are used.
            var columns = databind.Templates?.FirstOrDefault(t => t.TemplateType.Equals("standard"))?.DisplayColumns ?? databind.DisplayColumns;
            return (columns ?? Array.Empty<DisplayColumn>()).Where(c => c.Visible).Select(c => c.Alias).ToArray();
        }

        /// <summary>
        /// Copies the step's header-bound control values (list selections included) back into the
        /// business item. Unless skipValidation, a required header field of the step left empty
        /// throws PropertyNotSetException.
        /// </summary>
        public virtual void LoadFromCurrentView(int step, bool skipValidation, string x)
        {
            var workflow = WorkflowService.Workflow;
            var bi = workflow?.DataBinding?.Object;
            // Without a business item nothing is copied and nothing is validated.
            if (bi == null)
                return;
            var st = workflow.Steps[step];
            var controls = PageController.GetAllControls();
            // Values of the other controls are written by WorkflowsService before list selections
            // are handled here.
            WorkflowsService.LoadValuesToBiFromControls(st, controls, bi);

            var headerItems = (st.Items ?? Array.Empty<Item>()).Where(i => i.Specyfic?.Databind != null
                && string.Equals(i.Specyfic.Databind.DatasourceId, "Header", StringComparison.InvariantCultureIgnoreCase)).ToList();
            foreach (var list in controls.OfType<CT_CollectionView>())
            {
                var item = headerItems.FirstOrDefault(i => i.Uid.Equals(list.GetValue(CTControl.CTNameProperty)?.ToString(), StringComparison.InvariantCultureIgnoreCase));
                // A list's value is written only when the header already has a property of that
                // BindField name; none is created otherwise.
                var property = item == null ? null : bi.Header.FirstOrDefault(p => p.Name.Equals(item.Specyfic.Databind.BindField, StringComparison.InvariantCultureIgnoreCase));
                if (property != null)
                    property.Value = list.Value;
            }

            // Validation runs after the values are written, so entered values stay in the business
            // item even when the exception is thrown.
            if (!skipValidation && !bi.CheckFieldsAreFilled(headerItems.Select(i => i.Specyfic.Databind.BindField).ToList()))
            {
                throw new PropertyNotSetException();
            }
        }

        /// <summary>
        /// Commits a value being typed in a numeric field before its value is read.
        /// </summary>
        public static void UnfocusNumericUpDownControl()
        {
            // With no controller the loop sees an empty sequence; only the field that has focus is
            // unfocused.
            foreach (var numeric in PageController?.GetAllControls().OfType<ICT_NumericUpDown>() ?? Enumerable.Empty<ICT_NumericUpDown>())
            {
                if (numeric.IsTextBoxFocused())
                    numeric.UnfocusTextBox();
            }
        }

        /// <summary>
        /// The first list of the shown step, or null.
        /// </summary>
        public static CT_CollectionView GetCUrrentCollectionView()
        {
            // Null both when no controller is registered and when the step has no list.
            return PageController?.GetAllControls().OfType<CT_CollectionView>().FirstOrDefault();
        }
    }
}
