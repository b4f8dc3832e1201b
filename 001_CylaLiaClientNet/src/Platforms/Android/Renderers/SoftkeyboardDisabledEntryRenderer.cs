/*
 * Entry renderer that keeps the soft keyboard from appearing. It turns off showing the keyboard on
 * focus, and whenever the IsFocused property is about to change, it asks the input method manager
 * to hide the keyboard from the control's window. It also makes the control's background tint
 * transparent.
 */
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Platforms.Android.Renderers;

public class SoftkeyboardDisabledEntryRenderer : EntryRenderer {

    public SoftkeyboardDisabledEntryRenderer(Context context) : base(context) {
    }

    protected override void OnElementChanged(Microsoft.Maui.Controls.Platform.ElementChangedEventArgs<Microsoft.Maui.Controls.Entry> e) {
        base.OnElementChanged(e);
        if(e.NewElement != null) {
            // The handler is attached to the new element and detached from the old one, so only
            // the entry currently shown triggers hiding.
            e.NewElement.PropertyChanging += OnPropertyChanging;
        }
        if(e.OldElement != null) {
            e.OldElement.PropertyChanging -= OnPropertyChanging;
        }
        // Applied on every element change, including detach, and it assumes the native control
        // already exists.
        Control.ShowSoftInputOnFocus = false;
        this.Control.BackgroundTintList = ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
    }

    private void OnPropertyChanging(object sender, Microsoft.Maui.Controls.PropertyChangingEventArgs propertyChangingEventArgs) {
        if(propertyChangingEventArgs.PropertyName == Microsoft.Maui.Controls.Entry.IsFocusedProperty.PropertyName) {
            ((InputMethodManager)this.Context.GetSystemService(global::Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(this.Control.WindowToken, HideSoftInputFlags.None);
        }
    }
}
