/*
 * Turns a flat list of form items into a layout for the MAUI main page. It strips items that
 * cannot or should not be drawn, picks out a title label, a filter textbox and a bar of bottom
 * buttons, and groups the rest into rows with column positions and a row template. Process runs
 * each step in a fixed order on the shared ItemsToDraw list and removes each special control right
 * after it is found, so later steps only see what is left. Each special control is found from an
 * explicit MauiType marker on an item or, when no item carries that marker, by a position- or
 * type-based heuristic. Results are left in public properties, BottomButtons and ControlRowsList,
 * while drawing is handed to the MainPageController taken from the Splat locator.
 */
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.ViewModels.Details;
using CylaLia.Client.Net.Views.Controls;
using CylaLia.Client.Net.WeightScale;
using Microsoft.Maui.Controls;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Client.Net.Factory
{
    /// <summary>
    /// The constructor sets the flags and lists, and Process only adds to BottomButtons and
    /// ControlRowsList, so one instance carries the results for one item list.
    /// </summary>
    public class MauiWorkflowHelper
    {
        public const string TitleInfoPropertyName = "TitleInfo";
        /// <summary>
        /// Uid of the type-15 label whose presence lets AddNewTitleControl show the title info
        /// text.
        /// </summary>
        private const string TitleInfoControlName = "lblTitleInfo";

        /// <summary>
        /// Holds the caller's own list instance, not a copy, so every RemoveAll in Process also
        /// shrinks the list the caller passed in, and GetProcessedItems returns that same list.
        /// </summary>
        private System.Collections.Generic.List<CylaLia.Client.Net.UI.AppDescription.Item> ItemsToDraw;
        private MainPageController MainPageControler;
        private string WorkflowTitle;
        /// <summary>
        /// Chooses the two-row quantity layout (LabelImageButtonNumBig) instead of the single-row
        /// one (LabelImageButtonNum) when the quantity controls are merged or matched.
        /// </summary>
        private bool BiggerQtyField;
        /// <summary>
        /// Output of DetectControlsWithSameRows: one entry per control placed in a multi-control
        /// row, with all entries of one visual row sharing a RowId.
        /// </summary>
        public System.Collections.Generic.List<CylaLia.Client.Net.UI.AppDescription.ControlsRow> ControlRowsList;

        public MauiWorkflowHelper(System.Collections.Generic.List<CylaLia.Client.Net.UI.AppDescription.Item> itemsToDraw)
        {
            ItemsToDraw = itemsToDraw;
            BottomButtons = new System.Collections.Generic.List<CylaLia.Client.Net.UI.AppDescription.Item>();
            ControlRowsList = new System.Collections.Generic.List<CylaLia.Client.Net.UI.AppDescription.ControlsRow>();
            // Every detection flag starts false. Only the Check and Detect steps in Process set
            // them to true, and of these flags only IsTitleInfoPresent is ever set back to false.
            IsTitlePresent = false;
            IsFilterPresent = false;
            IsBottomBarPresent = false;
            IsMauiTypeFilterPresent = false;
            IsMauiTypeBottomButtonBarPresent = false;
            IsMauiTypeTitlePresent = false;
            // MainPageController comes from the Splat locator and must be registered before this
            // helper is built.
            MainPageControler = Splat.Locator.Current.GetService<MainPageController>();
            var data = Splat.Locator.Current.GetService<CylaLia.Client.Net.Factory.Mappers.WorkflowTitleData>();

            // Absent when a workflow starts without a tile tap (initialization or scanner actions).
            WorkflowTitle = data?.Title;
            // The setting is read once here, so a change to it only affects helpers built after
            // the change.
            BiggerQtyField = CylaLia.Client.Net.Settings.SettingsManager.GetConfigAppSettingsBoolValue("BiggerQtyField");
        }

        public System.Collections.Generic.List<CylaLia.Client.Net.UI.AppDescription.Item> BottomButtons { get; set; }
        /// <summary>
        /// Filled together with FilterTextBoxName from the detected filter textbox; both stay null
        /// when no filter is found.
        /// </summary>
        public CylaLia.Client.Net.UI.AppDescription.ActionDescription[] FilterActions { get; set; }
        public string FilterTextBoxName { get; set; }
        public bool IsBottomBarPresent { get; set; }
        public bool IsFilterPresent { get; set; }
        public bool IsTitlePresent { get; set; }
        public bool IsTitleInfoPresent { get; set; } = false;
        private CylaLia.Client.Net.UI.AppDescription.Item FilterTextbox { get; set; }
        private bool IsMauiTypeBottomButtonBarPresent { get; set; }
        private bool IsMauiTypeFilterPresent { get; set; }
        private bool IsMauiTypeTitlePresent { get; set; }
        /// <summary>
        /// Kept after the item is removed from ItemsToDraw so AddNewTitleControl can still draw it.
        /// </summary>
        private CylaLia.Client.Net.UI.AppDescription.Item TitleLabel { get; set; }

        public virtual void AddBottomBarButton(CT_ImageButtonWithLabel buttonWithLabel, int currentColumn, bool hasAccent = false)
        {
            MainPageControler.AddBottomBarButton(buttonWithLabel, currentColumn, hasAccent);
        }

        /// <summary>
        /// After Process this list holds only the items that were supported, not ignored, and not
        /// taken as title, filter or bottom buttons.
        /// </summary>
        public virtual System.Collections.Generic.List<CylaLia.Client.Net.UI.AppDescription.Item> GetProcessedItems()
        {
            return this.ItemsToDraw;
        }

        /// <summary>
        /// The order matters. MauiType markers are checked on the full list before anything is
        /// removed. The title info label is looked for before ignored controls are dropped, so it
        /// counts even when marked DontDrawInMaui. Each special control is removed right after it
        /// is detected, so a later heuristic or the row grouping cannot pick it again. Buttons are
        /// highlighted from BottomButtons before they leave ItemsToDraw. Row grouping runs last, on
        /// what remains.
        /// </summary>
        public virtual void Process()
        {
            // Clears the control name remembered by FocusedControlManager before the page's
            // controls are cleared and rebuilt.
            FocusedControlManager.Manager.LastFocusedControlName = string.Empty;
            ClearExistingControls();
            CheckMauiTypeFields();
            RemoveNotSupportedControls();
            DetectTitleInfoControl();
            RemoveIgnoredControls();
            DetectTitleControl();
            RemoveTitleControl();
            DetectFilterControls();
            RemoveFilterControls();
            DetectBottomButtons();
            SetHighlightedButtonHeuristic();
            RemoveBottomButtonsControls();
            SetNewBottomBarVisibility();
            DetectControlsWithSameRows();
        }

        private void DetectTitleInfoControl()
        {
            // Needs a type-15 item whose Uid matches exactly, with a case-sensitive comparison.
            // Unlike the other flags, this one is recomputed on every call.
            var lblTitle = ItemsToDraw.Where(x => x.Type == 15 && x.Uid.Equals(TitleInfoControlName)).FirstOrDefault();
            if (lblTitle != null)
            {
                IsTitleInfoPresent = true;
            }
            else
                IsTitleInfoPresent = false;
        }

        private void RemoveIgnoredControls()
        {
            // Runs after DetectTitleInfoControl, so items flagged DontDrawInMaui never reach
            // title, filter, button or row detection.
            this.ItemsToDraw.RemoveAll(x => x.DontDrawInMaui);
        }

        private void RemoveNotSupportedControls()
        {
            // ControlFactory decides which types are supported. Removing the others first keeps
            // them out of every later detection step.
            this.ItemsToDraw.RemoveAll(x => !ControlFactory.IsControlTypeSupported(x.Type));
        }

        public void SetBottomBarColumns(int count)
        {
            MainPageControler.SetBottomBarGridColumns(count);
        }
        /// <summary>
        /// Draws TitleLabel with the workflow title read in the constructor. Does nothing when no
        /// title label was detected, and passes an empty info text when no lblTitleInfo label
        /// exists, whatever the caller supplies.
        /// </summary>
        public virtual void AddNewTitleControl(string? titleInfo)
        {
            if (!IsTitlePresent)
            {
                return;
            }
            if (!IsTitleInfoPresent)
            {
                titleInfo = string.Empty;
            }
            MainPageControler.AddTitle(this.TitleLabel, WorkflowTitle, titleInfo);
        }

        private void CheckMauiTypeFields()
        {
            // Each marker is matched case-insensitively on any item type, before unsupported or
            // ignored items are removed. A marker on an item that is removed later still switches
            // detection to the MauiType path, and that path may then find nothing.
            var mauiTitle = ItemsToDraw.Where(x => !string.IsNullOrEmpty(x.MauiType) && x.MauiType.Equals("Title", System.StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (mauiTitle != null)
            {
                IsMauiTypeTitlePresent = true;
            }
            var mauiFilter = ItemsToDraw.Where(x => !string.IsNullOrEmpty(x.MauiType) && x.MauiType.Equals("Filter", System.StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (mauiFilter != null)
            {
                IsMauiTypeFilterPresent = true;
            }

            var mauiBottomButtons = ItemsToDraw.Where(x => !string.IsNullOrEmpty(x.MauiType) && x.MauiType.Equals("BottomButtonsBar", System.StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (mauiBottomButtons != null)
            {
                IsMauiTypeBottomButtonBarPresent = true;
            }
        }

        private void ClearExistingControls()
        {
            MainPageControler.ClearAllAndHide();
        }

        private void DetectBottomButtons()
        {
            // One BottomButtonsBar marker anywhere selects the MauiType path, and that path does
            // not fall back to the heuristic when it finds no items.
            if (IsMauiTypeBottomButtonBarPresent)
            {
                DetectBottomButtonsMaui();
            }
            else
            {
                DetectBottomButtonsHeuristic();
            }
        }

        /// <summary>
        /// Returns true after marking one button. Exactly one DefaultImage containing the pattern
        /// marks that button; several containing it mark only an exact, case-insensitive match; no
        /// match, or several with no exact one, returns false without marking anything.
        /// </summary>
        private bool HighlightButton(string namePattern)
        {
            int foundSameImgButtons = 0;

            foundSameImgButtons = this.BottomButtons.Where(x => x.Specyfic?.DefaultImage?.Contains(namePattern, System.StringComparison.InvariantCultureIgnoreCase) == true).Count();

            if (foundSameImgButtons == 1)
            {
                this.BottomButtons.Where(x => x.Specyfic?.DefaultImage?.Contains(namePattern, System.StringComparison.InvariantCultureIgnoreCase) == true).FirstOrDefault().MauiHighlightedItem = true;
                return true;
            }

            if (foundSameImgButtons > 1)
            {
                // Example: with images save.png and save_as.png, pattern save matches both and
                // neither equals it, so this returns false. The later save.png pattern then
                // matches only save.png, because save_as.png does not contain that text.
                var fullNameImgButton = this.BottomButtons.Where(x => x.Specyfic?.DefaultImage?.Equals(namePattern, System.StringComparison.InvariantCultureIgnoreCase) == true).FirstOrDefault();

                if (fullNameImgButton != null)
                {
                    fullNameImgButton.MauiHighlightedItem = true;
                    return true;
                }
            }

            return false;
        }

        private void SetHighlightedButtonHeuristic()
        {
            // With zero or one bottom button nothing is highlighted. Patterns are tried in this
            // order, and the first call that marks a button ends the search, so this method marks
            // at most one button.
            if (this.BottomButtons.Count <= 1)
                return;
            if (HighlightButton("save"))
                return;
            if (HighlightButton("save.png"))
            {
                return;
            }
            if (HighlightButton("accept"))
            {
                return;
            }
            if (HighlightButton("forward"))
            {
                return;
            }

            if (HighlightButton("more"))
            {
                return;
            }
        }

        private void DetectBottomButtonsHeuristic()
        {
            // Takes the button with an image that lies lowest on the form, meaning the largest
            // Top. On a tie the first one in list order wins, because OrderByDescending keeps list
            // order among equal keys.
            var bottomButton = ItemsToDraw.Where(x => x.Type == (int)FormItemTypes.kButton &&
            x.Specyfic != null &&
            !string.IsNullOrEmpty(x.Specyfic.DefaultImage))

                .OrderByDescending(x => x.Top).FirstOrDefault();
            if (bottomButton == null)
            {
                return;
            }
            IsBottomBarPresent = true;
            // Every button at exactly that Top joins the bar, including buttons without an image.
            // Example: image buttons at Top 400 and 420 and a plain button at 420 give a bar of
            // the two buttons at 420; the button at 400 stays a normal control.
            var bottomButtons = ItemsToDraw
                .Where(x => x.Type == (int)FormItemTypes.kButton
                    && x.Top == bottomButton.Top);
            BottomButtons.AddRange(bottomButtons);
        }

        private void DetectBottomButtonsMaui()
        {
            // Every item marked BottomButtonsBar joins the bar, whatever its type.
            var bottomButton = ItemsToDraw.Where(x => !string.IsNullOrEmpty(x.MauiType) && x.MauiType.Equals("BottomButtonsBar", System.StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (bottomButton != null)
            {
                IsBottomBarPresent = true;
                var bottomButtons = ItemsToDraw.Where(x => !string.IsNullOrEmpty(x.MauiType) && x.MauiType.Equals("BottomButtonsBar", System.StringComparison.InvariantCultureIgnoreCase));
                BottomButtons.AddRange(bottomButtons);
            }
        }

        private void DetectControlsWithSameRows()
        {
            // The quantity controls are grouped first, so their entries already exist when the
            // generic grouping below checks for existing rows.
            DetectAndMergeQuantityInputControls();

            foreach (Item item in ItemsToDraw)
            {
                // Rows are matched by vertical centre within ±6, using integer halving. Example:
                // Top 100 and Height 30 give a centre of 115 and a window of 109 to 121, so an
                // item with Top 105 and Height 20 (centre 115) joins the group, while one with Top
                // 110 and Height 30 (centre 125) does not.
                int minRowTopPosition = item.Top + (item.Height / 2) - 6;
                int maxRowTopPosition = item.Top + (item.Height / 2) + 6;
                // The group includes the item itself, so fewer than two entries means the item
                // stands alone. The query is lazy and is evaluated again each time it is used
                // below.
                IEnumerable<Item> sameRowControls = ItemsToDraw.Where(x => (x.Top + (x.Height / 2)) >= minRowTopPosition && (x.Top + (x.Height / 2)) <= maxRowTopPosition);
                if (sameRowControls == null || sameRowControls.Count() <= 1)
                {
                    continue;
                }
                // there must be different rows
                if (!ControlRowsList.Where(x => x.Item == sameRowControls.First()).Any())
                {
                    // Only the group's first item is checked against existing entries. When it
                    // already belongs to a row, including one built by the quantity merge, the
                    // whole group is skipped. This keeps a row from being added once for each of
                    // its members.
                    Guid rowId = Guid.NewGuid();
                    // The column count is the number of distinct Left values, so controls at the
                    // same Left share a column.
                    var maxColumns = sameRowControls.GroupBy(x => x.Left).Count();
                    int column = 0;
                    foreach (var sameRowControl in sameRowControls.OrderBy(x => x.Left))
                    {
                        ControlsRow row = new ControlsRow()
                        {
                            RowId = rowId
                        };
                        // An item whose Left matches an entry already added to this row reuses
                        // that entry's column. Example: Left values 10, 120 and 120 give columns
                        // 0, 1 and 1, with MaxColumns 2.
                        ControlsRow? rw = ControlRowsList.Where(x => x.RowId == rowId && x.Item.Left == sameRowControl.Left).FirstOrDefault();
                        if (rw == null)
                        {
                            row.Column = column++;
                        }
                        else
                        {
                            row.Column = rw.Column;
                        }

                        row.MaxColumns = maxColumns;
                        row.Item = sameRowControl;
                        ControlRowsList.Add(row);
                    }
                }
            }

            // Label pairs are merged before templates are chosen. The resulting FourLabels rows
            // are no longer Default, so DetectRowTemplates leaves them alone.
            MergeTwoRowsWithTwoLabels();
            DetectRowTemplates();
        }

        private void DetectAndMergeQuantityInputControls()
        {
            // All three controls are looked up by fixed Uid and type. If any one is missing,
            // nothing is merged here and the generic grouping handles them like any other
            // controls.
            Item lblQty = ItemsToDraw.Where(x => x.Type == 4 && x.Uid.Equals("lblQty")).FirstOrDefault();
            Item tbxQty = ItemsToDraw.Where(x => x.Type == 13 && x.Uid.Equals("tbxQty")).FirstOrDefault();
            Item calculatorImageButton = ItemsToDraw.Where(x => x.Type == (int)FormItemTypes.kButton && x.Uid.Equals("btnCalculator")).FirstOrDefault();

            //not null
            if (lblQty != null && tbxQty != null && calculatorImageButton != null)
            {
                // These entries get a non-Default template up front, so DetectRowTemplates skips
                // them. The generic grouping also skips any same-row group whose first control is
                // one of them.
                Guid mergedControlsGuid = Guid.NewGuid();
                // Single row: label, numeric field and calculator button in columns 0, 1 and 2.
                if (!BiggerQtyField)
                {
                    ControlsRow row = new ControlsRow
                    {
                        RowId = mergedControlsGuid,
                        MaxColumns = 3,
                        Column = 0,
                        Item = lblQty,
                        RowTemplate = RowTemplateEnum.LabelImageButtonNum
                    };
                    this.ControlRowsList.Add(row);

                    row = new ControlsRow
                    {
                        RowId = mergedControlsGuid,
                        MaxColumns = 3,
                        Column = 1,
                        Item = tbxQty,
                        RowTemplate = RowTemplateEnum.LabelImageButtonNum
                    };
                    this.ControlRowsList.Add(row);

                    row = new ControlsRow
                    {
                        RowId = mergedControlsGuid,
                        MaxColumns = 3,
                        Column = 2,
                        Item = calculatorImageButton,
                        RowTemplate = RowTemplateEnum.LabelImageButtonNum

                    };
                    this.ControlRowsList.Add(row);
                }
                else
                {
                    // Two rows of two columns: the label alone in row 0, then the numeric field
                    // and the calculator side by side in row 1.
                    ControlsRow row = new ControlsRow
                    {
                        RowId = mergedControlsGuid,
                        MaxColumns = 2,
                        Column = 0,
                        Row = 0,
                        MaxRows = 2,
                        Item = lblQty,
                        RowTemplate = RowTemplateEnum.LabelImageButtonNumBig
                    };
                    this.ControlRowsList.Add(row);

                    row = new ControlsRow
                    {
                        RowId = mergedControlsGuid,
                        MaxColumns = 2,
                        Column = 0,
                        Row = 1,
                        Item = tbxQty,
                        MaxRows = 2,
                        RowTemplate = RowTemplateEnum.LabelImageButtonNumBig
                    };
                    this.ControlRowsList.Add(row);

                    row = new ControlsRow
                    {
                        RowId = mergedControlsGuid,
                        MaxColumns = 2,
                        Column = 1,
                        Row = 1,
                        Item = calculatorImageButton,
                        MaxRows = 2,
                        RowTemplate = RowTemplateEnum.LabelImageButtonNumBig

                    };
                    this.ControlRowsList.Add(row);
                }
            }
        }

        private void DetectRowTemplates()
        {
            // Only entries still on the Default template are considered. They are grouped by
            // RowId, so each group is one visual row.
            var controlsByRow = ControlRowsList.Where(x => x.RowTemplate == RowTemplateEnum.Default)
                .GroupBy(x => x.RowId, k => new ControlRowsGroupKey() { GroupId = k.RowId, Items = k });

            foreach (var control in controlsByRow)
            {
                ControlsDetected controlsDetected = new ControlsDetected();

                // Each flag is true when any entry of the group has that kind of control. The
                // flags can overlap: a row holding both a label and a single-line type-0 item sets
                // both IsLabel and IsTextbox.
                controlsDetected.IsTextbox = control.Where(x => x.Items.Item.Type == 0 && !x.Items.Item.Specyfic.Multiline).Any();
                controlsDetected.IsLabel = control.Where(x => x.Items.Item.Type == 4 || x.Items.Item.Type == 14 || x.Items.Item.Type == 15).Any();
                controlsDetected.IsNumericUpDown = control.Where(x => x.Items.Item.Type == 13).Any();
                controlsDetected.IsDatePicker = control.Where(x => x.Items.Item.Type == 11).Any();
                controlsDetected.IsComboBox = control.Where(x => x.Items.Item.Type == 2).Any();
                controlsDetected.IsButton = control.Where(x => x.Items.Item.Type == (int)FormItemTypes.kButton && string.IsNullOrEmpty(x.Items.Item.Specyfic.DefaultImage)).Any();
                controlsDetected.IsImageButton = control.Where(x => x.Items.Item.Type == (int)FormItemTypes.kButton && !string.IsNullOrEmpty(x.Items.Item.Specyfic.DefaultImage)).Any();
                controlsDetected.IsEditor = control.Where(x => x.Items.Item.Type == 0 && x.Items.Item.Specyfic.Multiline).Any();
                // A single-line type-0 item with an action whose OnEvent is "3" counts as a
                // button. The override below then clears IsTextbox, even if another plain textbox
                // in the row had set it.
                controlsDetected.IsButtonInsteadOfTextBox = control.Where(x => x.Items.Item.Type == 0 && !x.Items.Item.Specyfic.Multiline && x.Items.Item.Specyfic.Actions != null &&
                    x.Items.Item.Specyfic.Actions.Where(a => a.OnEvent.Equals("3", System.StringComparison.InvariantCultureIgnoreCase)).Any()).Any();

                if (controlsDetected.IsButtonInsteadOfTextBox)
                {
                    controlsDetected.IsTextbox = false;
                    controlsDetected.IsButton = true;
                }
                // The first entry's MaxColumns times MaxRows chooses the template routine. Only
                // products of 2 and 3 are handled; any other product leaves the group on Default.
                int itemsCount = control.First().Items.MaxColumns * control.First().Items.MaxRows;
                switch (itemsCount)
                {
                    case 2:
                        SetTemplateRowWithTwoControls(control, controlsDetected);
                        break;
                    case 3:
                        SetTemplateRowWithThreeControls(control, controlsDetected);
                        break;
                }
            }
        }

        private void SetTemplateRowWithThreeControls(IGrouping<Guid, ControlRowsGroupKey> control, ControlsDetected controlsDetected)
        {
            Guid groupId = control.Key;
            // Label, image button and numeric field: each entry is placed by comparing its Uid,
            // case-insensitively, with the Uid of the first control of each kind. Label, numeric
            // field and image button go to columns 0, 1 and 2, or, with BiggerQtyField, into the
            // same two-row shape as the quantity merge.
            if (controlsDetected.IsLabel && controlsDetected.IsImageButton && controlsDetected.IsNumericUpDown)
            {
                ControlRowsGroupKey label = control.Where(x => x.Items.Item.Type == 4 || x.Items.Item.Type == 14 || x.Items.Item.Type == 15).FirstOrDefault();
                ControlRowsGroupKey edit = control.Where(x => x.Items.Item.Type == 13).FirstOrDefault();
                ControlRowsGroupKey imageButton = control.Where(x => x.Items.Item.Type == (int)FormItemTypes.kButton && !string.IsNullOrEmpty(x.Items.Item.Specyfic.DefaultImage)).FirstOrDefault();
                foreach (ControlsRow rw in ControlRowsList.Where(x => x.RowId == groupId))
                {
                    if (!BiggerQtyField)
                    {
                        rw.RowTemplate = RowTemplateEnum.LabelImageButtonNum;
                        if (rw.Item.Uid.Equals(label.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            rw.Column = 0;
                        }
                        if (rw.Item.Uid.Equals(edit.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            rw.Column = 1;
                        }
                        if (rw.Item.Uid.Equals(imageButton.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            rw.Column = 2;
                        }
                    }
                    else
                    {
                        rw.RowTemplate = RowTemplateEnum.LabelImageButtonNumBig;
                        rw.MaxRows = 2;
                        if (rw.Item.Uid.Equals(label.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            rw.Row = 0;
                            rw.Column = 0;
                        }
                        if (rw.Item.Uid.Equals(edit.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            rw.Row = 1;
                            rw.Column = 0;
                        }
                        if (rw.Item.Uid.Equals(imageButton.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            rw.Row = 1;
                            rw.Column = 1;
                        }
                    }
                }
            }

            // Label, image button and single-line textbox get LabelImageButtonEntry, with label,
            // textbox and button in columns 0, 1 and 2. The two checks are independent; when
            // neither matches, the group keeps the Default template.
            if (controlsDetected.IsLabel && controlsDetected.IsImageButton && controlsDetected.IsTextbox)
            {
                ControlRowsGroupKey label = control.Where(x => x.Items.Item.Type == 4 || x.Items.Item.Type == 14 || x.Items.Item.Type == 15).FirstOrDefault();
                ControlRowsGroupKey tbx = control.Where(x => x.Items.Item.Type == 0 && !x.Items.Item.Specyfic.Multiline).FirstOrDefault();
                ControlRowsGroupKey imageButton = control.Where(x => x.Items.Item.Type == (int)FormItemTypes.kButton && !string.IsNullOrEmpty(x.Items.Item.Specyfic.DefaultImage)).FirstOrDefault();
                foreach (ControlsRow rw in ControlRowsList.Where(x => x.RowId == groupId))
                {
                    rw.RowTemplate = RowTemplateEnum.LabelImageButtonEntry;
                    if (rw.Item.Uid.Equals(label.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        rw.Column = 0;
                    }
                    if (rw.Item.Uid.Equals(tbx.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        rw.Column = 1;
                    }
                    if (rw.Item.Uid.Equals(imageButton.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        rw.Column = 2;
                    }
                }
            }
        }

        private void SetTemplateRowWithTwoControls(IGrouping<Guid, ControlRowsGroupKey> control, ControlsDetected controlsDetected)
        {
            Guid groupId = control.Key;

            // default one two controls - e.g. only label and edit control
            RowTemplateEnum template = RowTemplateEnum.TwoControls;

            if (controlsDetected.IsImageButton && controlsDetected.IsNumericUpDown) // numericupdown + imagebutton
            {
                ControlRowsGroupKey numUpDown = control.Where(x => x.Items.Item.Type == 13).FirstOrDefault();
                ControlRowsGroupKey imageButton = control.Where(x => x.Items.Item.Type == (int)FormItemTypes.kButton && !string.IsNullOrEmpty(x.Items.Item.Specyfic.DefaultImage)).FirstOrDefault();
                template = RowTemplateEnum.ImageButtonNumEntry;
                // Column 0 is left free here: the numeric field goes to column 1 and the image
                // button to column 2, whatever columns the Left order gave them.
                foreach (ControlsRow rw in ControlRowsList.Where(x => x.RowId == groupId))
                {
                    if (rw.Item.Uid.Equals(numUpDown.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        rw.Column = 1;
                    }
                    if (rw.Item.Uid.Equals(imageButton.Items.Item.Uid, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        rw.Column = 2;
                    }
                }
            }
            // Every entry of the group gets the chosen template, which is TwoControls when no
            // special pair was found.
            foreach (ControlsRow rw in ControlRowsList.Where(x => x.RowId == groupId))
            {
                rw.RowTemplate = template;
            }
        }

        private void MergeTwoRowsWithTwoLabels()
        {
            // Two rows of two entries need at least four entries; with fewer there is nothing to
            // merge.
            if (ControlRowsList.Count < 4)
            {
                return;
            }
            // Counts only the label entries (types 4, 14 and 15) of two-column rows and keeps rows
            // with exactly two of them. The first such row in list order becomes the top half.
            var twoColumnLabelControlsFirstGroup = ControlRowsList.Where(x => x.MaxColumns == 2 && (x.Item.Type == 4 ||
                    x.Item.Type == 14 ||
                    x.Item.Type == 15)).GroupBy(x => x.RowId, k => new ControlRowsGroupKey() { GroupId = k.RowId, Items = k })
                    .Where(x => x.Count() == 2).FirstOrDefault();

            if (twoColumnLabelControlsFirstGroup == null)
            {
                return;
            }
            // The same query runs again and takes the second matching row, so only one pair is
            // merged per call even when more rows qualify.
            var twoColumnLabelControlsSecondGroup = ControlRowsList.Where(x => x.MaxColumns == 2 && (x.Item.Type == 4 ||
                    x.Item.Type == 14 ||
                    x.Item.Type == 15)).GroupBy(x => x.RowId, k => new ControlRowsGroupKey() { GroupId = k.RowId, Items = k })
                    .Where(x => x.Count() == 2).Skip(1).FirstOrDefault();

            if (twoColumnLabelControlsSecondGroup == null)
            {
                return;
            }
            Guid firstRowId = twoColumnLabelControlsFirstGroup.First().GroupId;
            Guid SecondRowId = twoColumnLabelControlsSecondGroup.First().GroupId;

            // All entries of the first row, not just its labels, are set to row 0 of a two-row
            // FourLabels block.
            foreach (ControlsRow rw in ControlRowsList.Where(x => x.RowId == firstRowId))
            {
                rw.Row = 0;
                rw.MaxRows = 2;
                rw.RowTemplate = RowTemplateEnum.FourLabels;
            }

            // The second row is moved under the first row's RowId, so both are laid out as one
            // FourLabels block of two rows.
            foreach (ControlsRow rw in ControlRowsList.Where(x => x.RowId == SecondRowId))
            {
                rw.Row = 1;
                rw.MaxRows = 2;
                rw.RowTemplate = RowTemplateEnum.FourLabels;
                rw.RowId = firstRowId;
            }

        }

        private void DetectFilterControls()
        {
            // The filter follows the same rule as the title and the bottom bar: a Filter marker
            // anywhere selects the marker path, with no fallback.
            if (IsMauiTypeFilterPresent)
            {
                DetectFilterControlsMauiType();
            }
            else
            {
                DetectFilterControlsHeuristic();
            }
        }

        public virtual void SetBottomBarDataRow(BottomBarDataRow bottomBarDataRow)
        {
            MainPageControler.SetBottomBarDataRow(bottomBarDataRow);
        }

        private void DetectFilterControlsHeuristic()
        {
            // The first type-0 item with an action whose OnEvent is "0" is taken as the filter.
            // Its Uid and actions are then exposed through FilterTextBoxName and FilterActions.
            FilterTextbox = ItemsToDraw.Where(x => x.Type == 0 && x.Specyfic != null && x.Specyfic.Actions != null
                && x.Specyfic.Actions.Length > 0 && x.Specyfic.Actions.Where(a => a.OnEvent.Equals("0", System.StringComparison.InvariantCultureIgnoreCase)).Any()).FirstOrDefault();
            if (FilterTextbox != null)
            {
                IsFilterPresent = true;
                FilterTextBoxName = FilterTextbox.Uid;
                FilterActions = FilterTextbox.Specyfic.Actions;

            }
        }

        private void DetectFilterControlsMauiType()
        {
            // Unlike the marker check, this requires type 0, so a Filter marker on an item of
            // another type yields no filter.
            FilterTextbox = ItemsToDraw.Where(x => x.Type == 0
                && !string.IsNullOrEmpty(x.MauiType) && x.MauiType.Equals("Filter", System.StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

            if (FilterTextbox != null)
            {
                IsFilterPresent = true;
                FilterTextBoxName = FilterTextbox.Uid;
                FilterActions = FilterTextbox.Specyfic.Actions;
            }
        }

        /// <summary>
        /// Like the other public Add and Set methods, this passes the call straight to
        /// MainPageController with no checks of its own.
        /// </summary>
        public virtual void AddWeightScaleControl(CT_WeightScale weights)
        {
            MainPageControler.AddWeightScaleControl(weights);
        }


        public void AddCT_ExpanderControl(CT_Expander expander)
        {
            MainPageControler.AddCT_ExpanderControl(expander);
        }

        public virtual void AddCTDocSignatureControl(CT_DocSignature ctDoc)
        {
            MainPageControler.AddCTDocSignatureControl(ctDoc);
        }

        private void DetectTitleControl()
        {
            if (IsMauiTypeTitlePresent)
            {
                DetectTitleControlMauiType();
            }
            else
            {
                DetectTitleControlHeuristic();
            }
        }

        private void DetectTitleControlHeuristic()
        {
            // Picks the topmost type-15 or type-14 item, leftmost on a tie. The lblTitleInfo label
            // is type 15 as well, so it competes here.
            var firstLabel = ItemsToDraw.Where(x => x.Type == 15 || x.Type == 14)
                .OrderBy(x => x.Top).ThenBy(x => x.Left).FirstOrDefault();
            if (firstLabel != null)
            {
                IsTitlePresent = true;
                TitleLabel = firstLabel;
            }
        }

        private void DetectTitleControlMauiType()
        {
            // The first marked item in list order wins, whatever its type or position.
            var firstLabel = ItemsToDraw.Where(x => !string.IsNullOrEmpty(x.MauiType) && x.MauiType.Equals("Title", System.StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (firstLabel != null)
            {
                IsTitlePresent = true;
                TitleLabel = firstLabel;
            }
        }

        private void RemoveBottomButtonBarControlsHeuristic()
        {
            if (!IsBottomBarPresent)
            {
                return;
            }
            // BottomButtons is not empty here: on the heuristic path IsBottomBarPresent is set
            // only after the lowest button is found, and that button always matches its own Top.
            var button = BottomButtons.First();
            if (button != null)
            {
                // Removal uses the same exact-Top rule as detection, and ItemsToDraw does not
                // change in between, so exactly the detected buttons are removed.
                this.ItemsToDraw.RemoveAll(x => x.Type == (int)FormItemTypes.kButton && x.Top == button.Top);
            }
        }

        private void RemoveBottomButtonBarControlsMaui()
        {
            if (!IsBottomBarPresent)
            {
                return;
            }
            this.ItemsToDraw.RemoveAll(x => !string.IsNullOrEmpty(x.MauiType) && x.MauiType.Equals("BottomButtonsBar", System.StringComparison.InvariantCultureIgnoreCase));
        }

        private void RemoveBottomButtonsControls()
        {
            if (!IsBottomBarPresent)
            {
                return;
            }
            // Removal follows the same marker-or-heuristic choice as detection.
            if (IsMauiTypeBottomButtonBarPresent)
            {
                RemoveBottomButtonBarControlsMaui();
            }
            else
            {
                RemoveBottomButtonBarControlsHeuristic();
            }
        }

        private void RemoveFilterControls()
        {
            if (IsMauiTypeFilterPresent)
            {
                RemoveFilterControlsMaui();
            }
            else
            {
                RemoveFilterControlsHeuristic();
            }
        }

        private void RemoveFilterControlsHeuristic()
        {
            if (!IsFilterPresent)
            {
                return;
            }
            this.ItemsToDraw.Remove(FilterTextbox);
            // Besides the textbox, any item whose Uid contains "filter" in any case is removed,
            // for example a label with Uid lblFilter.
            this.ItemsToDraw.RemoveAll(x => x.Uid.Contains("filter", System.StringComparison.InvariantCultureIgnoreCase));
        }

        private void RemoveFilterControlsMaui()
        {
            if (!IsFilterPresent)
            {
                return;
            }
            this.ItemsToDraw.Remove(FilterTextbox);
            // Removes every Filter-marked item, including marked items that were not picked as the
            // filter because they are not type 0.
            this.ItemsToDraw.RemoveAll(x => !string.IsNullOrEmpty(x.MauiType) && x.MauiType.Equals("Filter", System.StringComparison.InvariantCultureIgnoreCase));
        }

        private void RemoveTitleControl()
        {
            if (!IsTitlePresent)
            {
                return;
            }
            // Only the chosen label is removed; other labels stay in the list and can join rows.
            this.ItemsToDraw.Remove(TitleLabel);
        }

        private void SetNewBottomBarVisibility()
        {
            // The bar is shown or hidden on every Process run, based only on whether bottom
            // buttons were detected in this run.
            if (IsBottomBarPresent)
            {
                MainPageControler.SetBottomBarVisibility(true);
            }
            else
            {
                MainPageControler.SetBottomBarVisibility(false);
            }
        }

        public virtual void AddGestureRecognizer(Microsoft.Maui.Controls.IGestureRecognizer gr)
        {
            MainPageControler.AddGestureRecognizer(gr);
        }

        /// <summary>
        /// Returns the controller's list; this helper keeps no list of drawn views itself.
        /// </summary>
        public System.Collections.Generic.List<View> GetAllControls()
        {
            return MainPageControler.GetAllControls();
        }

        internal void SetScrollViewRowSpan(int v)
        {
            MainPageControler.SetScrollViewRowSpan(v);
        }
    }
}
