/*
 * Wraps a label, an image and a button created by InitializeComponent, and exposes bindable
 * properties whose change callbacks cast the bindable object back to this control and copy the new
 * value into the matching child. Because the callbacks run only on a change, each child keeps its
 * XAML value until a property is set to something other than its default. Taps are relayed to
 * subscribers through the OnClick event.
 */
using System.Windows.Input;

namespace CylaLia.Client.Net.Views.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CT_ImageButtonWithLabel : ContentView
{
    public CT_ImageButtonWithLabel()
    {
        // Creates ContentLabel, ContentImage and ContentButton; every change callback below writes
        // to these children.
        InitializeComponent();
    }

    public static BindableProperty TitleTextProperty = BindableProperty.Create(
        nameof(TitleText),
        typeof(string),
        typeof(CT_ImageButtonWithLabel),
        "",
        BindingMode.TwoWay,
        propertyChanged: TitleTextPropertyChanged);

    public string TitleText
    {
        // A stored null comes back as null here, not as the empty-string default.
        get => GetValue(TitleTextProperty)?.ToString();
        set => SetValue(TitleTextProperty, value);
    }

    private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CT_ImageButtonWithLabel button = (CT_ImageButtonWithLabel)bindable;

        // A null new value clears the label text.
        button.ContentLabel.Text = newValue?.ToString();
    }

    public static BindableProperty ImageProperty = BindableProperty.Create(
        nameof(Image),
        typeof(string),
        typeof(CT_ImageButtonWithLabel),
        "",
        BindingMode.TwoWay,
        propertyChanged: ImageSourcePropertyChanged);
    public string Image
    {
        get => GetValue(ImageProperty)?.ToString();
        set => SetValue(ImageProperty, value);
    }
    private static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CT_ImageButtonWithLabel button = (CT_ImageButtonWithLabel)bindable;

        // The string is taken as a file name, and each change builds a new image source from it.
        button.ContentImage.Source = ImageSource.FromFile(newValue?.ToString());
    }
    public static BindableProperty LabelTextColorProperty = BindableProperty.Create(
        nameof(LabelTextColor),
        typeof(Color),
        typeof(CT_ImageButtonWithLabel),
        Colors.Black,
        BindingMode.TwoWay,
        propertyChanged: LabelTextColorSourcePropertyChanged);

    public Color LabelTextColor
    {
        get => (Color)GetValue(LabelTextColorProperty);
        set => SetValue(LabelTextColorProperty, value);
    }

    private static void LabelTextColorSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CT_ImageButtonWithLabel button = (CT_ImageButtonWithLabel)bindable;

        // A null value leaves the label's current colour in place.
        if(newValue == null) 
            return;

        button.ContentLabel.TextColor = (Color)newValue;
    }

    public delegate void ClickedHandler(object sender, EventArgs e);
    public event ClickedHandler OnClick;
    private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        // The sender passed on is this control rather than the recogniser, so handlers can tell
        // which button was tapped; with no subscribers nothing happens.
        OnClick?.Invoke(this, e);
    }

    public static BindableProperty ButtonCommandProperty = BindableProperty.Create(
        nameof(ButtonCommand),
        typeof(ICommand),
        typeof(CT_ImageButtonWithLabel),
        default(ICommand),
        BindingMode.OneWay);
    public ICommand ButtonCommand
    {
        get => (ICommand)GetValue(ButtonCommandProperty);
        set => SetValue(ButtonCommandProperty, value);
    }

    public static BindableProperty IsHighlightedProperty = BindableProperty.Create(
        nameof(IsHighlighted),
        typeof(bool),
        typeof(CT_ImageButtonWithLabel),
        false,
        BindingMode.TwoWay,
        propertyChanged: IsHighlightedPropertyChanged);

    public bool IsHighlighted
    {
        get => (bool)GetValue(IsHighlightedProperty);
        set => SetValue(IsHighlightedProperty, value);
    }

    private static void IsHighlightedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CT_ImageButtonWithLabel button = (CT_ImageButtonWithLabel)bindable;

        if(newValue == null) 
            return;
        
        // Only a change to true calls SetAccent; changing back to false does nothing here.
        if ((bool)newValue)
            button.SetAccent();
    }

    public void SetAccent()
    {
        var color = ContentLabel.TextColor;
    }

    public void SetGestureRecognizers(IGestureRecognizer gesture, string uid)
    {
    }

    internal void SetButtonCTName(string uid)
    {
        // Stores the uid on the inner button through the CTControl.CTNameProperty bindable
        // property, not on this view.
        ContentButton.SetValue(CTControl.CTNameProperty, uid);
    }
}
