/*
 * Wraps the Picker p in a frame and exposes it through IComboBox, with every member delegating to
 * a CT_PickerViewModel that is also the binding context. Value reads and writes the selection by
 * the header field named by ValueMember. LoadData opens the DataConnector and replaces the item
 * list with its Buffer. Focus changes swap the frame's border colour between two dynamic
 * resources.
 */
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views.Controls;

public partial class CT_Picker : ContentView, IComboBox
{
    public CT_PickerViewModel ViewModel { get; internal set; }
    
    public string ValueMember{ get => ViewModel.ValueMember; set => ViewModel.ValueMember = value; }

    public CT_Picker()
    {
        InitializeComponent();
        ViewModel = new CT_PickerViewModel();
        this.BindingContext = ViewModel;
        p.Focused += OnFocused;
        p.Unfocused += OnUnFocused;
    }

    public Picker GetMainControl => p;

    public object Value
    {
        get
        {
            return GetSelectedValue();
        }
        set
        {
            // The dynamic cast binds to SetSelectedItem(string) at runtime, so a value of another
            // type fails with a RuntimeBinderException.
            SetSelectedItem((dynamic)value);
        }
    }

    public System.Collections.IEnumerable ItemSource
    {
        get
        {
            return ViewModel.CTListViewData;
        }
        set
        {
            // Throws InvalidCastException unless the value is an ObservableCollection of
            // SimpleBusinessItem.
            ViewModel.CTListViewData = (System.Collections.ObjectModel.ObservableCollection<CylaLia.Client.Net.CTBusinessItem.SimpleBusinessItem>)value;
        }
    }

    public Datasources.IDataConnector DataConnector
    {
        get { return ViewModel.DataConnector; }
        set { ViewModel.DataConnector = value; }
    }

    private void SetSelectedItem(string value)
    {
        // The match ignores case, so with ValueMember "Code", the value "ab" selects an item whose
        // Code header is "AB". If nothing matches, the previous selection stays.
        SimpleBusinessItem simpleBusinessItem = ViewModel.CTListViewData.Where(x => x.Header[ValueMember].ToString().Equals(value, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
        if (simpleBusinessItem != null)
        {
            ViewModel.SelectedItem = simpleBusinessItem;
        }
    }
    private object GetSelectedValue()
    {
        // Returns an empty string rather than null when nothing is selected.
        object result = string.Empty;
        if (ViewModel.SelectedItem != null)
        {
            result = ViewModel.SelectedItem.Header[ValueMember];
        }
        return result;
    }

    public void LoadData()
    {
        Datasources.IDataConnector dataConnector = ViewModel.DataConnector;
        // DataConnector must be set before this call, and Open runs before Buffer is read.
        dataConnector.Open();
        ViewModel.CTListViewData = dataConnector.Buffer;

    }

    private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        // Tapping the frame focuses the picker, which fires OnFocused.
        p.Focus();
    }

    private void OnFocused(object sender, FocusEventArgs e)
    {
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "MainAccent");
    }

    private void OnUnFocused(object sender, FocusEventArgs e)
    {
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "ControlBorder");
    }

    public void ClearData()
    {
        // Clears the collection in place, so bound views see the removal. SelectedItem is left
        // unchanged.
        ViewModel.CTListViewData.Clear();
    }
}
