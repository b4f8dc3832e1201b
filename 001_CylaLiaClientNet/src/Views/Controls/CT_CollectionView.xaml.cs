/*
 * A MAUI content view wraps a CollectionView and a filter entry, and binds both to a
 * CT_ListViewViewModel that the constructor creates. Rows come through the view model's data
 * connector: Open fills either the remote buffer (CTListViewData) or the local buffer
 * (CTListViewLocalData). The selection helpers search whichever buffer is non-empty, trying the
 * remote one first. Values of selected rows are joined into one semicolon-separated string, and
 * scrolling to the last row asks the view model for more data. Selection and filter changes are
 * raised again as this control's own events.
 */
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Datasources;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.WeightScale;

using Microsoft.Maui.Controls.Platform;

using NLog;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace CylaLia.Client.Net.Views.Controls;

public partial class CT_CollectionView : ContentView
{
    /// <summary>
    /// Created in the constructor and also used as the BindingContext, so replacing it later would
    /// leave the bindings on the old instance.
    /// </summary>
    public CT_ListViewViewModel ViewModel;

    public delegate void SelectionChangedHandler(object sender, EventArgs e);

    /// <summary>
    /// Raised with this control as sender, except while SetFilterValue holds AvoidSelectionChange.
    /// </summary>
    public event SelectionChangedHandler OnSelectionChanged;

    public delegate void FilterTextChangedHandler(object sender, EventArgs e);

    /// <summary>
    /// The sender is the FilterEntry, not this control, so handlers can read the entry's text
    /// directly.
    /// </summary>
    public event FilterTextChangedHandler OnFilterTextChanged;

    internal void LoadData()
    {
        // Opening the connector fills its Buffer, which then becomes the remote row list.
        IDataConnector dataConnector = this.ViewModel.DataConnector;
        dataConnector.Open();
        this.ViewModel.CTListViewData = dataConnector.Buffer;
    }

    internal void LoadLocalData()
    {
        IDataConnector dataConnector = this.ViewModel.DataConnector;
        dataConnector.Open();
        // The connector must be a LocalDataSource here; with any other connector the as-cast
        // yields null and reading LocalDataBuffer throws.
        this.ViewModel.CTListViewLocalData = (dataConnector as LocalDataSource).LocalDataBuffer;
    }
    public CT_CollectionView()
    {
        // InitializeComponent must run first because it creates FilterEntry, which is wired up
        // below.
        InitializeComponent();
        this.ViewModel = new CT_ListViewViewModel();
        this.BindingContext = this.ViewModel;
        FilterEntry.Focused += OnFocused;
        FilterEntry.Unfocused += OnUnFocused;
    }

    /// <summary>
    /// Set only for the span of SetFilterValue.
    /// </summary>
    private bool AvoidSelectionChange;
    private string _valueField;
    private string _value;

    public string Value
    {
        get
        {
            // Recomputed from ValueField on every read; _value only keeps the last result.
            _value = GetValue(_valueField);
            return _value;
        }
    }

    public string ValueField
    {
        get
        {
            return _valueField;
        }
        set
        {
            _valueField = value;
        }
    }

    public CollectionView GetMainControl => this.MyCollectionView;

    public void SetFilterTextBoxName(string name)
    {
        // OnFocused reads this name back to report which control last had focus.
        FilterEntry.SetValue(CTControl.CTNameProperty, name);
    }

    public string GetValue(string field)
    {
        // In Single mode the one selected item is wrapped in a list; if nothing is selected, the
        // list holds null, which the static overload skips, so the result is an empty string.
        if (MyCollectionView.SelectionMode == SelectionMode.Single)
        {
            var items = new System.Collections.Generic.List<object>();
            items.Add(MyCollectionView.SelectedItem);
            return GetValue(field, items);
        }
        else if (MyCollectionView.SelectionMode == SelectionMode.Multiple)
        {
            return GetValue(field, MyCollectionView.SelectedItems);
        }
        // Reached for SelectionMode.None.
        return string.Empty;
    }

    public int GetSelectedItemsCount()
    {
        if (MyCollectionView.SelectionMode == SelectionMode.Single)
        {
            if (MyCollectionView.SelectedItem != null)
                return 1;

            return 0;
        }

        // Used for Multiple and None modes; the null check covers a SelectedItems that was never
        // assigned.
        if (MyCollectionView.SelectedItems != null && MyCollectionView.SelectedItems.Any())
        {
            return MyCollectionView.SelectedItems.Count;
        }

        return 0;
    }
    /// <summary>
    /// Returns the runtime type of the field's value on the selected row, and falls back to string
    /// when nothing is selected or the mode is not Single.
    /// </summary>
    public System.Type GetSelectedItemType(string field)
    {
        System.Type type = typeof(string);
        if (MyCollectionView.SelectionMode == SelectionMode.Single)
        {
            if (MyCollectionView.SelectedItem != null)
            {
                if (MyCollectionView.SelectedItem is SimpleBusinessItem)
                {
                    type = (MyCollectionView.SelectedItem as SimpleBusinessItem).Header[field].GetType();
                }
                if (MyCollectionView.SelectedItem is SubBusinessItemContainer)
                {
                    type = (MyCollectionView.SelectedItem as SubBusinessItemContainer)[field].GetType();
                }
            }
        }
        return type;
    }
    /// <summary>
    /// Reads field from each SimpleBusinessItem's Header or from each SubBusinessItemContainer
    /// directly; items of any other type add nothing.
    /// </summary>
    public static string GetValue(string field, System.Collections.Generic.IList<object> selectedItems)
    {
        var value = string.Empty;

        if (!string.IsNullOrEmpty(field) && selectedItems != null)
        {
            foreach (var item in selectedItems)
            {
                // The separator is added only once value is non-empty. Leading rows with no value
                // therefore leave no trace, while later ones leave an empty slot: values null, 5,
                // null, 7 give "5;;7".
                if (!string.IsNullOrEmpty(value))
                    value += ";";
                if (item is SimpleBusinessItem)
                {
                    if ((item as SimpleBusinessItem).Header[field] != null)
                    {
                        var type = (item as SimpleBusinessItem).Header[field].GetType();
                        if (type == typeof(double) || type == typeof(decimal))
                        {
                            // Decimals are converted to double, and the invariant culture keeps a
                            // dot as the decimal mark: 1.5 gives "1.5" even under a comma culture.
                            value += Convert.ToDouble((item as SimpleBusinessItem).Header[field]).ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            value += (item as SimpleBusinessItem).Header[field].ToString();
                        }
                    }
                }
                if (item is SubBusinessItemContainer)
                {
                    if ((item as SubBusinessItemContainer)[field] != null)
                    {
                        var type = (item as SubBusinessItemContainer)[field].GetType();
                        if (type == typeof(double) || type == typeof(decimal))
                        {
                            value += Convert.ToDouble((item as SubBusinessItemContainer)[field]).ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            value += (item as SubBusinessItemContainer)[field].ToString();
                        }
                    }
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Adds the first row whose ValueField value matches id, ignoring case, without clearing
    /// earlier selections. Repeated calls therefore build up a multi-selection.
    /// </summary>
    internal void SetSelectionForRow(string id)
    {
        // SelectedItems may be unassigned, so a collection is created before adding to it.
        if (MyCollectionView.SelectedItems == null)
        {
            MyCollectionView.SelectedItems = new System.Collections.ObjectModel.ObservableCollection<object>();
        }
        if (this.ViewModel.CTListViewData != null && this.ViewModel.CTListViewData.Any())
        {
            var item = this.ViewModel.CTListViewData
            .Where(x => x.Header[this.ValueField].ToString().Equals(id, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (item != null)
            {
                MyCollectionView.SelectedItems.Add(item);
            }
        }
        else if (this.ViewModel.CTListViewLocalData != null && this.ViewModel.CTListViewLocalData.Any())
        {
            var item = this.ViewModel.CTListViewLocalData
            .Where(x => x[this.ValueField].ToString().Equals(id, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (item != null)
            {
                MyCollectionView.SelectedItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Clears the current selection and then adds every row of the remote buffer, or of the local
    /// buffer if the remote one is empty.
    /// </summary>
    internal void SelectAllRows()
    {

        if (MyCollectionView.SelectedItems == null)
        {
            MyCollectionView.SelectedItems = new System.Collections.ObjectModel.ObservableCollection<object>();
        }
        MyCollectionView.SelectedItems.Clear();
        if (this.ViewModel.CTListViewData != null && this.ViewModel.CTListViewData.Any())
        {
            foreach (var item in this.ViewModel.CTListViewData)
            {
                MyCollectionView.SelectedItems.Add(item);
            }
        }
        else if (this.ViewModel.CTListViewLocalData != null && this.ViewModel.CTListViewLocalData.Any())
        {
            foreach (var item in this.ViewModel.CTListViewLocalData)
            {
                MyCollectionView.SelectedItems.Add(item);
            }
        }
    }
    void MyCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (AvoidSelectionChange)
            return;

        if (OnSelectionChanged != null)
        {
            OnSelectionChanged(this, EventArgs.Empty);
        }
    }

    void FilterEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (OnFilterTextChanged != null)
        {
            OnFilterTextChanged(FilterEntry, EventArgs.Empty);
        }
    }
    private void OnFocused(object sender, FocusEventArgs e)
    {
        // A dynamic resource keeps the border linked to the "MainAccent" resource if it changes
        // while the entry has focus.
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "MainAccent");
        FocusedControlManager.Manager.LastFocusedControlName = FilterEntry.GetValue(CTControl.CTNameProperty)?.ToString();


    }
    private void OnUnFocused(object sender, FocusEventArgs e)
    {
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "ControlBorder");
    }

    /// <summary>
    /// Asks the connector for its count rather than the loaded buffer. The view is only ever hidden
    /// here, never shown again.
    /// </summary>
    internal void HideIfCollectionEmpty()
    {
        if (ViewModel.DataConnector.GetItemsCount() == 0)
        {
            this.IsVisible = false;
        }
    }

    private int GetItemsCount()
    {
        // Any connector that is not a RemoteDataSource is treated as local, so its local buffer
        // must be set.
        if (ViewModel.DataConnector is RemoteDataSource)
        {
            return ViewModel.CTListViewData.Count;
        }
        else
        {
            return ViewModel.CTListViewLocalData.Count;
        }
    }
    void MyCollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
    {
        var itemsCount = GetItemsCount();
        // LastVisibleItemIndex is zero-based: with 20 rows loaded and index 19 visible, 20 equals
        // 20 and more data is requested.
        var visibleItems = e.LastVisibleItemIndex + 1;
        if (itemsCount == visibleItems)
        {
            ViewModel.LoadMoreData();
        }
    }

    /// <summary>
    /// The short delay lets pending layout settle before scrolling, and ScrollTo runs on the main
    /// thread because callers may await this from elsewhere.
    /// </summary>
    public async Task SetActiveItemIndex(int index)
    {
        if (index < 0 || index >= GetItemsCount())
        {
            return;
        }
        await Task.Delay(100);
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            // Group index -1 addresses an ungrouped list.
            MyCollectionView.ScrollTo(index, -1, ScrollToPosition.MakeVisible, true);
        });
    }

    /// <summary>
    /// Requests the next batch directly, the same call the scroll handler makes at the end of the
    /// list.
    /// </summary>
    public void MoveNext()
    {
        ViewModel.LoadMoreData();
    }

    internal void SetFilterValue(string filterValue)
    {
        // Selection changes caused by the new filter text are not forwarded while the flag is set.
        // FilterEntry_TextChanged ignores the flag, so OnFilterTextChanged still fires.
        AvoidSelectionChange = true;
        this.FilterEntry.Text = filterValue;
        AvoidSelectionChange = false;
    }
    internal void LoadAllData()
    {
        IDataConnector c = ViewModel.DataConnector;
        // LoadAll is true only during this Open and is reset afterwards, so later Open calls run
        // without it. The result always goes into the remote buffer.
        c.LoadAll = true;
        c.Open();
        c.LoadAll = false;
        ViewModel.CTListViewData = c.Buffer;
    }
    private static Logger log = LogManager.GetLogger("CT_CollectionView");
}
