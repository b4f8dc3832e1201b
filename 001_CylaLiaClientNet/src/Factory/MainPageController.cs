/*
 * Drives the main page's shared regions: a header stack, a main content stack with its scroll
 * view, a tooltip bar grid and a bottom bar grid, all passed to the constructor. Callers reset
 * everything with ClearAllAndHide, size a bar's columns and then place image buttons into them.
 * Bar visibility, progress bar visibility and bottom bar data go through the MainPageViewModel
 * resolved from the Splat locator. Tooltip items are grouped into columns by their Left coordinate
 * before placement. Progress bar animations must be supplied through SetProgressBarAnimations
 * before starting or stopping them has any effect.
 */
using CylaLia.Client.Net.Logs;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.ViewModels.Details;
using CylaLia.Client.Net.Views.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Splat;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CylaLia.Client.Net.Factory
{
    public partial class MainPageController
    {
        private Grid BottomBarGrid;
        private Grid MainGrid;
        private Grid ToolTipBarGrid;
        private MainPageViewModel ViewModel;
        private VerticalStackLayout MainLayout;
        private VerticalStackLayout HeaderLayout;
        private ScrollView MainScrollView;

        /// <summary>
        /// Both animations are set together by SetProgressBarAnimations, and while either one is
        /// null, starting and stopping the progress bar do nothing.
        /// </summary>
        private Animation _lowerAnimation;

        private Animation _upperAnimation;

        /// <summary>
        /// Keeps references to the page's layout elements and resolves the view model, then forces
        /// the tooltip bar hidden before anything is placed in it.
        /// </summary>
        public MainPageController(VerticalStackLayout headerLayout, Grid bottomBarGrid, Grid tooltipGrid, VerticalStackLayout mainLayout, Grid mainGrid, ScrollView mainScrollView)
        {
            HeaderLayout = headerLayout;
            BottomBarGrid = bottomBarGrid;
            ToolTipBarGrid = tooltipGrid;
            MainLayout = mainLayout;
            ViewModel = Locator.Current.GetService<MainPageViewModel>();
            ViewModel.ToolTipBarVisible = false;
            MainGrid = mainGrid;
            MainScrollView = mainScrollView;
        }

        /// <summary>
        /// Resets the page to empty: the header, the main content and both bars lose their
        /// children, both bars are hidden and the main grid's gesture recognizers are removed.
        /// </summary>
        public void ClearAllAndHide()
        {
            ClearHeaderPanel();
            ClearMainLayoutContent();
            ClearToolTipGrid();
            ClearBottomBarGrid();
            SetToolTipVisibility(false);
            SetBottomBarVisibility(false);
            ClearAllGesureRecognizers();
        }

        private void ClearHeaderPanel()
        {
            // Weight scale view models are disposed before the children are cleared, because once
            // the views are detached they can no longer be found here to dispose.
            foreach (var item in HeaderLayout.Children)
                if (item is CT_WeightScale)
                    (item as CT_WeightScale).ViewModel.Dispose();

            HeaderLayout.Children.Clear();
        }

        private void ClearAllGesureRecognizers()
        {
            MainGrid.GestureRecognizers.Clear();
        }

        public void AddGestureRecognizer(IGestureRecognizer gr)
        {
            MainGrid.GestureRecognizers.Add(gr);
        }

        public void SetBottomBarVisibility(bool visible)
        {
            ViewModel.BottomBarVisible = visible;
        }

        public void SetToolTipVisibility(bool visible)
        {
            ViewModel.ToolTipBarVisible = visible;
        }

        public void ClearToolTipGrid()
        {
            ToolTipBarGrid.Children.Clear();
        }

        public void ClearBottomBarGrid()
        {
            BottomBarGrid.Children.Clear();
        }

        /// <summary>
        /// Accent buttons span rows 0 to 2 so they stand taller than the others, which sit in row 1
        /// only; the column index should fall within the count given to SetBottomBarGridColumns.
        /// </summary>
        public void AddBottomBarButton(CT_ImageButtonWithLabel buttonWithLabel, int currentColumn, bool hasAccent = false)
        {
            Grid.SetColumn(buttonWithLabel, currentColumn);
            if (hasAccent)
            {
                Grid.SetRow(buttonWithLabel, 0);
                Grid.SetRowSpan(buttonWithLabel, 3);
                buttonWithLabel.SetAccent();
            }
            else
            {
                Grid.SetRow(buttonWithLabel, 1);
            }

            BottomBarGrid.Children.Add(buttonWithLabel);
        }

        public void AddToolTipButton(CT_ImageButtonWithLabel buttonWithLabel, int currentColumn)
        {
            Grid.SetColumn(buttonWithLabel, currentColumn);
            Grid.SetRow(buttonWithLabel, 1);
            ToolTipBarGrid.Children.Add(buttonWithLabel);
        }

        /// <summary>
        /// Replaces the bar's columns with count equal star columns that share the width evenly;
        /// with 4, each column takes a quarter, and with 0 the grid has no column definitions.
        /// </summary>
        public void SetBottomBarGridColumns(int count)
        {
            var columns = new ColumnDefinitionCollection();
            for (int i = 0; i < count; i++)
            {
                var column = new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                };

                columns.Add(column);
            }

            BottomBarGrid.ColumnDefinitions = columns;
        }

        public void SetToolTipGridColumns(int count)
        {
            var columns = new ColumnDefinitionCollection();
            for (int i = 0; i < count; i++)
            {
                var column = new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                };

                columns.Add(column);
            }

            ToolTipBarGrid.ColumnDefinitions = columns;
        }

        /// <summary>
        /// The second title part falls back to an empty string when the item has no specific title.
        /// For example, id W1 with title Pick gives "W1 &gt; Pick", and id W1 with no title gives
        /// "W1 &gt; ".
        /// </summary>
        internal void AddTitle(Item titleLabel, string workflowID, string titleInfo)
        {
            var title2 = string.Empty;
            if (titleLabel.Specyfic != null && !String.IsNullOrEmpty(titleLabel.Specyfic.Title))
            {
                title2 = titleLabel.Specyfic.Title;
            }

            BuildWorkflowTitle(workflowID, title2);

            CT_FormTitleViewModel vm = new(ViewModel.Navigation);

            vm.Title1 = workflowID;
            vm.Title2 = title2;
            vm.Title = BuildWorkflowTitle(workflowID, title2);
            vm.TitleInfo = titleInfo;

            // The EnableLargeTransactionLabel app setting selects the big title control, and both
            // variants are cast to ICTFormTitle below, so each of them must implement it.
            var enableLargeTransactionLabel = SettingsManager.GetConfigAppSettingsBoolValue("EnableLargeTransactionLabel");


            View titleControl = null;
            if (enableLargeTransactionLabel)
            {
                titleControl = new CT_FormTitleBig(vm);
            }
            else
            {
                titleControl = new CT_FormTitle(vm);
            }

            (titleControl as ICTFormTitle).CTSetValue(CTControl.CTNameProperty, "CTFormTitle");
            
            HeaderLayout.Children.Add(titleControl);
        }

        private static string BuildWorkflowTitle(string workflowID, string workflowTitle)
        {
            return $@"{workflowID} > {workflowTitle}";
        }

        internal int GetToolTipButtonsCount()
        {
            return ToolTipBarGrid.Children.Count;
        }

        internal void ToggleToolTipVisibility()
        {
            ViewModel.ToolTipBarVisible = !ViewModel.ToolTipBarVisible;
        }

        /// <summary>
        /// Header children are passed before main layout children, so the header's views come first
        /// in the returned list.
        /// </summary>
        public List<View> GetAllControls()
        {
            List<View> viewsWithValues = new List<View>();

            AddChildrenControls(HeaderLayout.Children, viewsWithValues);
            AddChildrenControls(MainLayout.Children, viewsWithValues);
            return viewsWithValues;
        }

        /// <summary>
        /// Assigns each tooltip a column by its Left value: distinct values get consecutive columns
        /// in ascending order, and equal values share a column. For example, Left values 30, 10 and
        /// 30 are sorted to 10, 30, 30, which gives columns 0, 1, 1 and MaxColumns 2. All rows
        /// share one new RowId, and an empty array gives an empty list.
        /// </summary>
        internal List<UI.AppDescription.ControlsRow> GetToolTipButtons(Item[] tooltips)
        {
            List<UI.AppDescription.ControlsRow> result = new();

            var columns = tooltips.GroupBy(x => x.Left).Count();

            var groupId = Guid.NewGuid();
            int currentIndex = 0;
            foreach (var item in tooltips.OrderBy(x => x.Left))
            {
                UI.AppDescription.ControlsRow row = new UI.AppDescription.ControlsRow();
                row.RowId = groupId;
                // Because the items are sorted, the first earlier row with the same Left value
                // already holds the column given to that coordinate.
                var coordinatesDetected = result.Where(x => x.Item.Left == item.Left).FirstOrDefault();

                if (coordinatesDetected == null)
                {
                    row.Column = currentIndex;
                    currentIndex++;
                }
                else
                {
                    row.Column = coordinatesDetected.Column;
                }

                row.MaxColumns = columns;
                row.Item = item;
                result.Add(row);
            }

            return result;
        }

        private void ClearMainLayoutContent()
        {
            MainLayout.Children.Clear();
            MainLayout.GestureRecognizers.Clear();
        }

        internal void AddWeightScaleControl(CT_WeightScale weights)
        {
            HeaderLayout.Children.Add(weights);
        }

        /// <summary>
        /// The expander is inserted at index 0, so it sits above every header child that was added
        /// before it.
        /// </summary>
        internal void AddCT_ExpanderControl(CT_Expander expander)
        {
            HeaderLayout.Children.Insert(0, expander);
        }

        internal void AddCTDocSignatureControl(CT_DocSignature ctDoc)
        {
            HeaderLayout.Children.Add(ctDoc);
        }

        /// <summary>
        /// Returns the first CT_DocSignature in the header, or null when there is none.
        /// </summary>
        public CT_DocSignature GetCTDocSignature()
        {
            CT_DocSignature ctDocSignatureInstance = null;
            foreach (var item in HeaderLayout.Children)
            {
                if (item is CT_DocSignature)
                {
                    ctDocSignatureInstance = item as CT_DocSignature;
                    return ctDocSignatureInstance;
                }
            }
            return ctDocSignatureInstance;
        }

        /// <summary>
        /// Traces the update as an activity and leaves BottomBarData holding only this row; the
        /// activity source is disposed when the method returns.
        /// </summary>
        internal void SetBottomBarDataRow(BottomBarDataRow bottomBarDataRow)
        {
            using ActivitySource activitySource = new ActivitySource(TelemetryManager.TelemetrySourceName);
            using (Activity a = activitySource.StartActivity("SetBottomBarDataRow", ActivityKind.Internal))
            {
                ViewModel.BottomBarData.Clear();
                ViewModel.BottomBarData.Add(bottomBarDataRow);
            }
        }

        public void SetScrollViewRowSpan(int rowSpan)
        {
            Grid.SetRowSpan(MainScrollView, rowSpan);
        }

        public void SetProgressBarVisible(bool visible)
        {
            ViewModel.ProgressBarVisible = visible;
        }

        internal void SetProgressBarAnimations(Animation lowerAnimation, Animation upperAnimation)
        {
            _lowerAnimation = lowerAnimation;
            _upperAnimation = upperAnimation;
        }

        /// <summary>
        /// Runs both animations on MainLayout in 16 ms steps over 500 ms. The repeat callback
        /// always returns true, so they loop until StopProgressBarAnimations aborts them by the
        /// same names.
        /// </summary>
        public void StartProgressBarAnimations()
        {
            if (_lowerAnimation == null || _upperAnimation == null) return;
            _lowerAnimation.Commit(MainLayout, ProgressBarController.LowerAnimationName, 16, 500, Easing.Linear, null, () => true);
            _upperAnimation.Commit(MainLayout, ProgressBarController.UpperAnimationName, 16, 500, Easing.Linear, null, () => true);
        }

        public void StopProgressBarAnimations()
        {
            if (_lowerAnimation == null || _upperAnimation == null) return;
            MainLayout.AbortAnimation(ProgressBarController.LowerAnimationName);
            MainLayout.AbortAnimation(ProgressBarController.UpperAnimationName);
        }
    }
}
