/*
 * Turns a form's item array into a single start-menu section that holds both list rows and grid
 * rows, so the view can switch layout without rebuilding. Items are filtered to titled buttons and
 * ordered top to bottom, then left to right. The first back or cancel button is removed, along
 * with buttons whose custom binding evaluates to invisible. In a submenu, the section title and
 * any missing icons come from the WorkflowTitleData that the parent tile recorded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Factory;
using CylaLia.Client.Net.Factory.Mappers;
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.UI.AppDescription;
using Splat;

namespace CylaLia.Client.Net.ViewModels.Details
{
    public static class StartGridMenuBuilder
    {
        /// <summary>
        /// Always returns a collection with exactly one section; items must not be null, and every
        /// button's Specyfic is read inside the filter.
        /// </summary>
        public static ObservableCollection<StartGridSection> Build(Item[] items, StartGridLayout activeLayout, bool isSubmenu, BusinessItem bi, int gridColumnsCount = 3)
        {
            var result = new ObservableCollection<StartGridSection>();
            StartGridSection section = new StartGridSection();
            
            section.GridColumnsCount = gridColumnsCount;
            section.Title = GetSectionTitleDetails();
            var titleData = Locator.Current.GetService<WorkflowTitleData>();
            // A submenu shows the parent entry's title in place of the user and database text, but
            // only if a title was recorded.
            if (isSubmenu && titleData != null)
            {
                section.Title = titleData.Title;
            }
            section.CurrentLayout = activeLayout;
            // Sorting by Top, then Left gives reading order: positions (10,50), (10,0), (20,0)
            // come out as (10,0), (10,50), (20,0).
            var inputItems = items.Where(x => x.Type == (int)FormItemTypes.kButton && !string.IsNullOrEmpty(x.Specyfic.Title)).OrderBy(x => x.Top).ThenBy(x => x.Left).ToList();

            // Only the first matching button is removed; a second cancel or goback button would
            // stay in the menu.
            var backButton = FindBackButton(inputItems);
            if (backButton != null)
                inputItems.Remove(backButton);

            var invisibleButtons = FindInvisibleButtons(inputItems, bi);
            foreach (var invisibleButton in invisibleButtons)
            {
                inputItems.Remove(invisibleButton);
            }

            section.ListRows = BuildListRowsForSection(inputItems, isSubmenu, titleData);
            section.GridRows = BuildGridRowsForSection(inputItems, isSubmenu, titleData, gridColumnsCount);
            result.Add(section);
            return result;
        }

        /// <summary>
        /// Evaluates each button's custom binding against bi by building a label through
        /// ControlFactory; a hidden label marks the button for removal. Buttons without a binding
        /// are never removed.
        /// </summary>
        private static List<Item> FindInvisibleButtons(List<Item> items, BusinessItem bi)
        {
            var result = new List<Item>();
            foreach (var itemCandidate in items.Where(x => !string.IsNullOrEmpty(x.CustomPropertyBinding)))
            {
                var label = ControlFactory.CreateLabelWithCustomBindings(itemCandidate, bi);
                if (!label.IsVisible)
                    result.Add(itemCandidate);
            }
            return result;
        }

        /// <summary>
        /// Matches Uid text containing "goback" or "cancel" in any letter case.
        /// </summary>
        public static Item FindBackButton(List<Item> items)
        {
            return items.Where(x => x.Type == (int)FormItemTypes.kButton && (x.Uid.Contains("goback", StringComparison.InvariantCultureIgnoreCase) || x.Uid.Contains("cancel", StringComparison.InvariantCultureIgnoreCase))).FirstOrDefault();
        }

        private static string GetSectionTitleDetails()
        {
            return Tools.Utils.GetUserAndDatabase();
        }

        /// <summary>
        /// Groups the items into rows of gridColumnsCount tiles, with itemCount cycling from 1 to
        /// that count. For example, 5 items with 3 columns give row 1 with slots 1 to 3 and row 2
        /// with slots 1 and 2, leaving slot 3 hidden. A count above 3 produces slot numbers that
        /// the row's Set methods ignore.
        /// </summary>
        private static ObservableCollection<StartGridGridDataRow> BuildGridRowsForSection(List<Item> items, bool isSubmenu, WorkflowTitleData titleData, int gridColumnsCount = 3)
        {
            var result = new ObservableCollection<StartGridGridDataRow>();
            StartGridGridDataRow row = null;
            var itemCount = 1;
            foreach (var item in items)
            {
                if (itemCount == 1)
                {
                    row = new StartGridGridDataRow();
                    result.Add(row);
                }

                var iconLabelData = IconsMapper.Manager.GetMainMenuIconData(item);

                // Submenu items with no mapped icon take the parent tile's icon.
                if (isSubmenu && string.IsNullOrEmpty(iconLabelData.IconFileName))
                {
                    iconLabelData.IconFileName = titleData?.SubMenuIcon;
                }
                row.SetImage(iconLabelData.IconFileName, itemCount);
                row.SetTitle(iconLabelData.LabelText, itemCount);
                row.SetVisibility(true, itemCount);
                row.SetActions(item.Specyfic.Actions, itemCount);
                row.IsSubmenu = isSubmenu;
                // A non-empty MauiText, translated, replaces the label text from the icon mapper.
                if (item.Specyfic != null && !string.IsNullOrEmpty(item.Specyfic.MauiText))
                {
                    row.SetTitle(Translator.CurrentTranslator.Translate(item.Specyfic.MauiText), itemCount);
                }
                itemCount = itemCount + 1;
                if (itemCount > gridColumnsCount)
                    itemCount = 1;
            }

            return result;
        }

        /// <summary>
        /// One row per item, in the same order as the grid, with the same icon fallback and
        /// translated title rules.
        /// </summary>
        private static ObservableCollection<StartGridListDataRow> BuildListRowsForSection(List<Item> items, bool isSubmenu, WorkflowTitleData titleData)
        {
            var result = new ObservableCollection<StartGridListDataRow>();

            foreach (var item in items)
            {
                var row = new StartGridListDataRow();
                var iconLabelData = IconsMapper.Manager.GetMainMenuIconData(item);
                row.Image = iconLabelData.IconFileName;
                row.Title = iconLabelData.LabelText;
                row.Actions = item.Specyfic.Actions;
                row.IsSubmenu = isSubmenu;
                if (item.Specyfic != null && !string.IsNullOrEmpty(item.Specyfic.MauiText))
                {
                    row.Title = Translator.CurrentTranslator.Translate(item.Specyfic.MauiText);
                }

                if (isSubmenu && string.IsNullOrEmpty(row.Image))
                {
                    row.Image = titleData?.SubMenuIcon;
                }

                result.Add(row);
            }

            return result;
        }
    }
}
