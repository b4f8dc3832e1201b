/*
 * Holds the picker's item list, selected item, data connector and the name of the header field
 * that serves as the item's value. The constructor subscribes to its own PropertyChanged, so any
 * change of SelectedItem also raises a change notification for DisplayValueForPicker.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Datasources;
using System.Collections.ObjectModel;

namespace CylaLia.Client.Net.ViewModels
{
    public partial class CT_PickerViewModel : ObservableObject
    {
        public CT_PickerViewModel()
        {
            PropertyChanged += CT_PickerViewModel_PropertyChanged;
        }

        [ObservableProperty]
        private SimpleBusinessItem _selectedItem;

        public string DisplayValueForPicker
        {
            get
            {
                // Yields null when nothing is selected; otherwise the text of the selected item's
                // header entry named by ValueMember.
                return SelectedItem?.Header[ValueMember].ToString();
            }
        }

        public void CT_PickerViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedItem))
            {
                // DisplayValueForPicker is computed, so it needs this notification to refresh
                // bindings.
                OnPropertyChanged(nameof(DisplayValueForPicker));
            }
        }

        [ObservableProperty]
        private ObservableCollection<SimpleBusinessItem> _cTListViewData = new ObservableCollection<SimpleBusinessItem>();

        [ObservableProperty]
        private IDataConnector _dataConnector = null;

        [ObservableProperty] private string _valueMember;
    }
}
