/*
 * Backs a list view of business items with two bindable collections, a translated search label and
 * a filter switch that starts disabled. The label is translated once in the constructor through
 * the current translator, so a later language change does not update it. DataConnector is a public
 * field assigned from outside; LoadMoreDataCommand asks it for its next batch only when it is a
 * RemoteDataSource.
 */
namespace CylaLia.Client.Net.ViewModels;

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Datasources;
using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Barcoder;

using Microsoft.Maui.Controls;

public class CT_ListViewViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Left null by the constructor; LoadMoreData still works with null because the type test is
    /// false for null.
    /// </summary>
    public IDataConnector DataConnector;
    public CT_ListViewViewModel()
    {
        FilterEnabled = false;
        LoadTranslations();
    }

    private void LoadTranslations()
    {
        LabelSearch = Translator.CurrentTranslator.Translate("Search");
    }

    private ObservableCollection<SimpleBusinessItem> _CTListViewData;
    public ObservableCollection<SimpleBusinessItem> CTListViewData
    {
        get => _CTListViewData;
        set
        {
            _CTListViewData = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CTListViewData)));
        }
    }

    /// <summary>
    /// Kept apart from CTListViewData and holding sub item containers; replacing either collection
    /// raises a notification only under its own name.
    /// </summary>
    private ObservableCollection<SubBusinessItemContainer> _CTListViewLocalData;
    public ObservableCollection<SubBusinessItemContainer> CTListViewLocalData
    {
        get => _CTListViewLocalData;
        set
        {
            _CTListViewLocalData = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CTListViewLocalData)));
        }
    }

    bool _filterEnabled;
    public bool FilterEnabled
    {
        get => _filterEnabled;
        set
        {
            _filterEnabled = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FilterEnabled)));
        }
    }

    private string _labelSearch;

    public string LabelSearch
    {
        get => _labelSearch;
        set
        {
            _labelSearch = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LabelSearch)));
        }
    }

    public ICommand LoadMoreDataCommand
    {
        get => new Command(this.LoadMoreData);
    }

    /// <summary>
    /// For any other connector type, or no connector, the call does nothing.
    /// </summary>
    public void LoadMoreData() {
        if (DataConnector is RemoteDataSource) {
            DataConnector.MoveNext();
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
}
