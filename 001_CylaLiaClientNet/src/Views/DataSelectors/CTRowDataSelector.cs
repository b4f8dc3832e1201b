/*
 * Picks the data template for each list row from the row's Type code. "TL" maps to LabelTextBox,
 * and every other code maps to TwoLabels.
 */
using System;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls;
using CylaLia;
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views.DataSelectors
{
    class CTRowDataSelector:DataTemplateSelector
    {
        public DataTemplate TwoLabels { get; set; }
        public DataTemplate LabelTextBox { get; set; }
        public DataTemplate LabelDateTime { get; set; }
        public DataTemplate LabelCombo { get; set; }
        public DataTemplate LabelNumEntry { get; set; }
        public DataTemplate LabelNumEntryButton { get; set; }





        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {


            // With the as cast, a non-row item becomes null, so reading Type throws
            // NullReferenceException. A null Type string matches no case and falls to default.
            switch ((item as IlistItemDefinition).Type)
            {
                case "LL":
                    return TwoLabels;

                case "TL":
                    return LabelTextBox;
                default:
                    return TwoLabels;

            }

        }
    }
}
