/*
 * A tappable drop-down field whose tap sets IsDisplayPickerControl. That property's change handler
 * opens a PickerControlView popup over ItemSource, and when the popup returns an item it stores it
 * in CurrentItem and raises SelectedItemChanged. Each change to CurrentItem rewrites the label
 * text, and Placeholder is shown only while nothing is selected. Value reads or selects an item by
 * the key named in ValueMember: from a SimpleBusinessItem's Header, or otherwise from a property
 * of that name. LoadData fills ItemSource from DataConnector's Buffer and ClearData empties it.
 */
using CylaLia.Client.Net.ViewModels;
using MauiPopup.Views;
using System.Collections;

namespace CylaLia.Client.Net.Views.Controls;

public partial class DropDownButton : Frame, IComboBox 
{
    public CylaLia.Client.Net.Datasources.IDataConnector? DataConnector { get; set; }
    public string ValueMember { get; set; } = null!;

    public DropDownButton()
    {
        InitializeComponent();
        BindingContext = new DropdownButtonViewModel();
        // Default popup height, handed to PickerControlView when the picker opens.
        PickerHeightRequest = 300;
    }

    public object Value
    {
         get
         {
             return GetSelectedValue();
         }
         set
         {
             // The dynamic cast resolves SetSelectedItem at run time against the value's actual
             // type; its one overload takes a string.
             SetSelectedItem((dynamic)value);
         }

    }

    private object GetSelectedValue()
    {
        // An empty string, not null, is returned when nothing is selected or the item has no
        // property named by ValueMember.
        object selectedValue = string.Empty;
        if (CurrentItem != null)
        {
            if (CurrentItem is CylaLia.Client.Net.CTBusinessItem.SimpleBusinessItem businessItem)
                selectedValue = businessItem.Header[ValueMember];
            else
                selectedValue = CurrentItem.GetType().GetProperty(ValueMember)?.GetValue(CurrentItem, null) ?? string.Empty;
        }
        return selectedValue;
    }

    private void SetSelectedItem(string value)
    {
        // Picks the first item whose Header entry for ValueMember matches ignoring case, so "abc"
        // selects an item keyed "ABC"; with no match CurrentItem keeps its previous item.
        var selectedItem = ItemSource.Cast<CylaLia.Client.Net.CTBusinessItem.SimpleBusinessItem>()
            .Where(x => x.Header[ValueMember]
            .ToString().Equals(value, StringComparison.InvariantCultureIgnoreCase))
            .FirstOrDefault();

        if (selectedItem != null)
        {
            CurrentItem = selectedItem;
        }
    }

    public event EventHandler<EventArgs> SelectedItemChanged;

    private static void CurrentItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var controls = (DropDownButton)bindable;
        // The label changes only when an item is set and DisplayMember is not blank; setting
        // CurrentItem to null leaves the old text shown.
        if (newValue != null && !string.IsNullOrWhiteSpace(controls.DisplayMember))
        {
            if (newValue is CylaLia.Client.Net.CTBusinessItem.SimpleBusinessItem item)
            {
                controls.lblDropDown.Text = (newValue as CylaLia.Client.Net.CTBusinessItem.SimpleBusinessItem).DisplayValueForPicker;
            }
            else
            {
                // Items that are not SimpleBusinessItem are read by reflection on the property
                // named in DisplayMember.
                controls.lblDropDown.Text = newValue.GetType().GetProperty(controls.DisplayMember).GetValue(newValue, null).ToString();
            }
        }
    }

    public object CurrentItem
    {
        get => GetValue(CurrentItemProperty);
        set => SetValue(CurrentItemProperty, value);
    }

    /// <summary>
    /// Two-way, so a bound source learns of selections made through the popup.
    /// </summary>
    public static readonly BindableProperty CurrentItemProperty =
        BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(DropDownButton), null, BindingMode.TwoWay,
            propertyChanged: CurrentItemPropertyChanged);

    private static void PlaceholderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var controls = (DropDownButton)bindable;

        // The placeholder replaces the label text only while nothing is selected, so a chosen
        // item's text is kept.
        if (controls.CurrentItem == null && newValue != null)
        {
            controls.lblDropDown.Text = newValue.ToString();
        }
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    public static readonly BindableProperty PlaceholderProperty =
        BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(DropDownButton), null, BindingMode.OneWay,
            propertyChanged: PlaceholderPropertyChanged);

    public IEnumerable ItemSource
    {
        get => (IEnumerable)GetValue(ItemSourceProperty);
        set => SetValue(ItemSourceProperty, value);
    }

    public static readonly BindableProperty ItemSourceProperty =
        BindableProperty.Create(nameof(ItemSource), typeof(IEnumerable), typeof(DropDownButton), null, BindingMode.OneWay);

    public bool IsLoading
    {
        get => (bool)GetValue(IsLoadingProperty);
        set => SetValue(IsLoadingProperty, value);
    }

    public static readonly BindableProperty IsLoadingProperty =
        BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(DropDownButton), null, BindingMode.OneWay);

    public event EventHandler<EventArgs> OpenPickerEvent;

    public System.Windows.Input.ICommand OpenPickerCommand

    {
        get => (System.Windows.Input.ICommand)GetValue(OpenPickerCommandProperty);
        set => SetValue(OpenPickerCommandProperty, value);
    }

    public static readonly BindableProperty OpenPickerCommandProperty =
        BindableProperty.Create(nameof(OpenPickerCommand), typeof(System.Windows.Input.ICommand), typeof(DropDownButton), null, BindingMode.TwoWay);

    /// <summary>
    /// Only a change to true does anything. The flag is set back to false afterwards, chosen item
    /// or not, so the next tap is again a change; that reset re-enters here with false and stops.
    /// </summary>
    private static async void IsDisplayPickerControlPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var controls = (DropDownButton)bindable;
        if (newValue != null)
            if ((bool)newValue && controls.ItemSource != null)
            {
                // A null result means the popup closed without a choice, so CurrentItem and the
                // event are left alone.
                var result = await MauiPopup.PopupAction.DisplayPopup<object>(new PickerControlView(controls.ItemSource, controls.ItemTemplate, controls.DisplayMember, controls.PickerHeightRequest));
                if (result != null)
                {
                    controls.CurrentItem = result;
                    controls.SelectedItemChanged?.Invoke(controls, new EventArgs());
                }

                controls.IsDisplayPickerControl = false;
            }
            else if ((bool)newValue)
                controls.IsDisplayPickerControl = false;
    }

    public bool IsDisplayPickerControl
    {
        get => (bool)GetValue(IsDisplayPickerControlProperty);
        set => SetValue(IsDisplayPickerControlProperty, value);
    }

    public static readonly BindableProperty IsDisplayPickerControlProperty = BindableProperty.Create(nameof(IsDisplayPickerControl), typeof(bool), typeof(DropDownButton), null, BindingMode.TwoWay,
            propertyChanged: IsDisplayPickerControlPropertyChanged);

    public DataTemplate ItemTemplate { get; set; }

    public double PickerHeightRequest { get; set; }

    public string DisplayMember { get; set; }

    object IComboBox.GetValue (BindableProperty property) 
    {
        return this.GetValue(property);
    }

    /// <summary>
    /// The flag opens the popup first; the bound command and OpenPickerEvent run once the popup has
    /// been requested.
    /// </summary>
    private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        IsDisplayPickerControl = true;
        OpenPickerCommand?.Execute(null);
        OpenPickerEvent?.Invoke(sender, e);
    }

    public void LoadData() 
    {
        var connector = this.DataConnector;
        // The connector is opened before its Buffer is taken as the item list.
        connector.Open();
        this.ItemSource = connector.Buffer;
    }

    public void ClearData() 
    {
        // An empty sequence rather than null, so a later tap still passes the ItemSource check and
        // opens an empty picker.
        this.ItemSource = Enumerable.Empty<CTBusinessItem.SimpleBusinessItem>();
    }

}
