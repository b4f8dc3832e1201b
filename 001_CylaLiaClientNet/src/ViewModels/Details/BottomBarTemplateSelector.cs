/*
 * Chooses the bottom-bar layout for a BottomBarDataRow from how many numbered items it holds and
 * whether a highlighted item was added, returning one of the eight templates assigned through the
 * public properties.
 */
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.ViewModels.Details
{
    public class BottomBarTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Grid5Template { get; set; }
        public DataTemplate Grid4Template { get; set; }
        public DataTemplate Grid3Template { get; set; }
        public DataTemplate Grid2Template { get; set; }
        public DataTemplate Grid1Template { get; set; }
        public DataTemplate Grid4HighlightedTemplate { get; set; }
        public DataTemplate Grid3HighlightedTemplate { get; set; }
        public DataTemplate Grid2HighlightedTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The item must be a BottomBarDataRow; any other object leaves itemParam null, and the
            // property read below throws.
            var itemParam = item as BottomBarDataRow;
            if (itemParam.IsHighlightedItemAdded == false)
            {
                switch (itemParam.AddedItemsCount)
                {
                    case 1:
                        return Grid1Template;
                    case 2:
                        return Grid2Template;
                    case 3:
                        return Grid3Template;
                    case 4:
                        return Grid4Template;
                    case 5:
                        return Grid5Template;
                    // A count of 0 or above 5 falls back to the five-item layout.
                    default:
                        return Grid5Template;
                }
            }
            else
            {
                // With a highlighted item, one or two numbered items share the two-slot
                // highlighted layout, and 3 and 4 each have their own. A count of 0, or of 5 and
                // more, uses the plain Grid5Template.
                switch (itemParam.AddedItemsCount)
                {
                    case 1:
                    case 2:
                        return Grid2HighlightedTemplate;
                    case 3:
                        return Grid3HighlightedTemplate;
                    case 4:
                        return Grid4HighlightedTemplate;
                    default:
                        return Grid5Template;
                }
            }
        }
    }
}
