/*
 * Wraps the inner ContentEntry and copies each bindable property's changes onto it: Text,
 * IsPassword, IsReadOnly and EntryHorizontalTextAlignment. Focus events switch the ControlFrame
 * border between the MainAccent and ControlBorder resources. On focus, the control also records
 * its CTName with FocusedControlManager.
 */
using CylaLia.Client.Net.WeightScale;

namespace CylaLia.Client.Net.Views.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CT_Entry : ContentView
{
    public CT_Entry()
    {
        InitializeComponent();

        // The two-way binding sends typed text back into Text. TextPropertyChanged then writes
        // that same string to ContentEntry, so the two stay equal whichever side changes first.
        ContentEntry.SetBinding(Entry.TextProperty, new Binding("Text", source: this, mode: BindingMode.TwoWay));

        ContentEntry.Focused += OnFocused;
        ContentEntry.Unfocused += OnUnFocused;
    }
    public Entry GetMainControl => ContentEntry;
    public bool IsTextBoxFocused() => ContentEntry.IsFocused;
    #region Text property
    public string? Text
    {
        // ToString keeps this nullable even though the default is an empty string.
        get => GetValue(TextProperty)?.ToString();
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// The default is "", and property-changed callbacks run only when the value changes. So until
    /// Text is first assigned, this code never writes to ContentEntry.Text.
    /// </summary>
    public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(CT_Entry), "", BindingMode.TwoWay, propertyChanged: TextPropertyChanged);
    static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((CT_Entry)bindable).ContentEntry.Text = newValue?.ToString();
    }
    #endregion
    #region IsPassword property
    public bool IsPassword
    {
        get => (bool)GetValue(IsPasswordProperty);
        set => SetValue(IsPasswordProperty, value);
    }

    public static BindableProperty IsPasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(CT_Entry), false, BindingMode.TwoWay, propertyChanged: IsPasswordPropertyChanged);
    static void IsPasswordPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctEntry = (CT_Entry)bindable;
        // The null check keeps the unboxing cast from throwing if the new value is null.
        if (newValue is not null)
            ctEntry.ContentEntry.IsPassword = (bool)newValue;
    }
    #endregion
    #region IsReadOnly property
    public bool IsReadOnly
    {
        get => (bool)GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }

    public static BindableProperty IsReadOnlyProperty = BindableProperty.Create("IsReadOnly", typeof(bool), typeof(CT_Entry), false, BindingMode.TwoWay, propertyChanged: IsReadOnlyPropertyChanged);
    static void IsReadOnlyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctEntry = (CT_Entry)bindable;
        if (newValue is not null)
            ctEntry.ContentEntry.IsReadOnly = (bool)newValue;
    }
    #endregion
    #region HorizontalTextAlignment property
    public TextAlignment EntryHorizontalTextAlignment
    {
        get => (TextAlignment)GetValue(EntryHorizontalTextAlignmentProperty);
        set => SetValue(EntryHorizontalTextAlignmentProperty, value);
    }

    /// <summary>
    /// This alignment defaults to Center, but the callback only runs on a change. A control that
    /// never sets it leaves ContentEntry with its own alignment.
    /// </summary>
    public static BindableProperty EntryHorizontalTextAlignmentProperty = BindableProperty.Create(nameof(EntryHorizontalTextAlignment), typeof(TextAlignment), typeof(CT_Entry), TextAlignment.Center, BindingMode.TwoWay, propertyChanged: EntryHorizontalTextAlignmentPropertyChanged);
    static void EntryHorizontalTextAlignmentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctEntry = (CT_Entry)bindable;
        if (newValue is not null)
            ctEntry.ContentEntry.HorizontalTextAlignment = (TextAlignment)newValue;
    }
    #endregion

    #region event handling
    private void OnFocused(object sender, FocusEventArgs e) 
    {
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "MainAccent");
        // Reads the CTName value set on this control, not on ContentEntry. If CTName is unset, the
        // recorded name becomes null.
        FocusedControlManager.Manager.LastFocusedControlName = GetValue(CTControl.CTNameProperty)?.ToString();
    }
    private void OnUnFocused(object sender, FocusEventArgs e) => ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "ControlBorder");
    #endregion
}
