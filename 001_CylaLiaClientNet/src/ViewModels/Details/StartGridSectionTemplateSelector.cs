/*
 * Chooses the section template: Grid layout with exactly 2 columns uses GridTemplateTwoRows, any
 * other column count in Grid layout uses GridTemplate, and any other layout uses ListTemplate. The
 * item is cast directly, so it must be a StartGridSection.
 */
using CylaLia.Client.Net.Models.Enums;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.ViewModels.Details
{
    public class StartGridSectionTemplateSelector: DataTemplateSelector
    {
        public DataTemplate GridTemplate { get; set; }
        public DataTemplate GridTemplateTwoRows { get; set; }
        public DataTemplate ListTemplate { get; set; }
     
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            
            if (((StartGridSection)item).CurrentLayout == StartGridLayout.Grid)
            {
                if (((StartGridSection)item).GridColumnsCount == 2)
                {
                    return this.GridTemplateTwoRows;
                }
                return this.GridTemplate;
            }
            else
            {
                
                return this.ListTemplate;
            }
        }

    }
}
