/*
 * Holds one start-menu section: title, layout and column count for the template selector, and both
 * row collections filled by StartGridMenuBuilder.
 */
using System.Runtime.CompilerServices;
using CylaLia.Client.Net.Factory.Mappers;
using CylaLia.Client.Net.Models.Enums;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.ViewModels.Details
{
    public class StartGridSection
    {
        public string Title { get; set; }
        public StartGridLayout CurrentLayout { get; set; }
        public int GridColumnsCount { get; set; }
        public ObservableCollection<StartGridGridDataRow> GridRows { get; set; }
        public ObservableCollection<StartGridListDataRow> ListRows { get; set; }

    }
}
