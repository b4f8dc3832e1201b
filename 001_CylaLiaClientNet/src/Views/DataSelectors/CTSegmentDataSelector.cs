/*
 * Picks the panel template for each segment from its Type code: "HL" maps to HighlightedPanel, and
 * any other code maps to StandardPanel.
 */
using System;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls;
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views.DataSelectors
{
    class CTSegmentDataSelector : DataTemplateSelector
    {
        public DataTemplate StandardPanel { get; set; }
        public DataTemplate HighlightedPanel { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {


            // A null Type falls to the default branch, while a non-SegmentModel item becomes null
            // and throws on the Type read.
            switch ((item as SegmentModel).Type)
            {
                case "ST":
                    return StandardPanel;

                case "HL":
                    return HighlightedPanel;
                default:
                    return StandardPanel;

            }

        }
    }
}
