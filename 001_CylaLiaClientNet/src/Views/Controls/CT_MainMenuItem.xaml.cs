/*
 * Content view for one main-menu entry: bindable title and image strings are pushed into the
 * ContentLabel and ContentImage elements by property-changed callbacks, and a tap is relayed to
 * OnClick subscribers. ButtonCommand holds an ICommand that bindings can supply.
 */
using System.Windows.Input;

namespace CylaLia.Client.Net.Views.Controls;

public partial class CT_MainMenuItem : ContentView
{
    /// <summary>
    /// TwoWay by default, so a bound source can also receive values set on the control.
    /// </summary>
    public static BindableProperty TitleTextProperty = BindableProperty.Create(propertyName: "TitleText",
        returnType: typeof(string),
        declaringType: typeof(CT_MainMenuItem),
        defaultValue: "",
        defaultBindingMode: BindingMode.TwoWay, propertyChanged: TitleTextPropertyChanged);

    /// <summary>
    /// The string is treated as a file name and loaded with ImageSource.FromFile into ContentImage.
    /// </summary>
    public static BindableProperty ImageProperty = BindableProperty.Create(propertyName: "Image",
        returnType: typeof(string),
        declaringType: typeof(CT_MainMenuItem),
        defaultValue: "",
        defaultBindingMode: BindingMode.TwoWay, propertyChanged: ImageSourcePropertyChanged);

    /// <summary>
    /// OneWay: the command flows from the binding source to this control only.
    /// </summary>
    public static BindableProperty ButtonCommandProperty = BindableProperty.Create(propertyName: "ButtonCommand",
        returnType: typeof(ICommand),
        declaringType: typeof(CT_MainMenuItem),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay);

    public delegate void ClickedHandler(System.Object sender, EventArgs e);
    public CT_MainMenuItem()
	{
		InitializeComponent();
	}

    public string TitleText
    {
        get { return GetValue(TitleTextProperty).ToString(); }
        set { SetValue(TitleTextProperty, value); }
    }

    private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null value returns early, so the label keeps its previous text.
        if (newValue == null) return;
        ((CT_MainMenuItem)bindable).ContentLabel.Text = newValue.ToString();
    }

    public string Image
    {
        get { return GetValue(ImageProperty).ToString(); }
        set { SetValue(ImageProperty, value); }
    }

    private static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // As with the title, null leaves the current image in place.
        if (newValue == null) return;
        ((CT_MainMenuItem)bindable).ContentImage.Source = ImageSource.FromFile(newValue.ToString());
    }

    public event ClickedHandler OnClick;

    /// <summary>
    /// Raises OnClick with this control as sender instead of the gesture recognizer, passing the
    /// original event args; without subscribers nothing happens.
    /// </summary>
    private void TapGestureRecognizer_Tapped(System.Object sender, EventArgs e)
    {
        if (OnClick != null)
        {
            OnClick(this, e);
        }
    }

    public ICommand ButtonCommand
    {
        get { return (ICommand)GetValue(ButtonCommandProperty); }
        set { SetValue(ButtonCommandProperty, value); }
    }
}
