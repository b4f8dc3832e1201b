/*
 * Holds the items and the current selection for a picker bound through property-change
 * notifications. The constructor starts with an empty collection, so bindings see no null list
 * unless one is assigned later. DataConnector is a public field for callers to set and is not read
 * here.
 */
namespace CylaLia.Client.Net.ViewModels;

using System.Collections.ObjectModel;
using System.ComponentModel;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Datasources;
using CylaLia.Client.Net.Translations;

public class CT_PickerViewModel : INotifyPropertyChanged
{

    public CT_PickerViewModel()
    {
        CTListViewData = new ObservableCollection<SimpleBusinessItem>();
    }

    public IDataConnector DataConnector;

    private ObservableCollection<SimpleBusinessItem> _CTListViewData;
    public ObservableCollection<SimpleBusinessItem> CTListViewData {
        get => _CTListViewData;
        set {
            _CTListViewData = value;
            PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(nameof(CTListViewData)));
        }
    }

    private SimpleBusinessItem _selectedItem;
    public SimpleBusinessItem SelectedItem {
        get => _selectedItem;
        set {
            _selectedItem = value;
            PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(nameof(SelectedItem)));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
