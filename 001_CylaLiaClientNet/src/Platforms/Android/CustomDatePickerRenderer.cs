/*
 * Customizes the Android date picker: it clears the native control's background to transparent,
 * and it builds its own dialog with OK, Today and Cancel buttons that write the date back to the
 * MAUI DatePicker element. The element reference is captured in OnElementChanged and every dialog
 * callback uses it, so a dialog can only work after an element has been attached.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;

namespace CylaLia.Client.Net.Platforms.Android;

public class CustomDatePickerRenderer : DatePickerRenderer {
    DatePickerDialog pickerDialog;
    /// <summary>
    /// Set when a new element attaches and cleared when the old one detaches; every dialog handler
    /// dereferences it.
    /// </summary>
    Microsoft.Maui.Controls.DatePicker datePicker;
    public CustomDatePickerRenderer(Context context) : base(context) {

    }


    protected override void OnElementChanged(Microsoft.Maui.Controls.Platform.ElementChangedEventArgs<Microsoft.Maui.Controls.DatePicker> e) {
        base.OnElementChanged(e);
        if (e.OldElement != null) {
            datePicker = null;
        }
        if (e.NewElement != null) {
            datePicker = e.NewElement;
            // A transparent GradientDrawable replaces the native background, which hides the
            // default field styling.
            GradientDrawable gd = new GradientDrawable();
            gd.SetColor(global::Android.Graphics.Color.Transparent.ToArgb());
            Control.SetBackground(gd);
        }
    }

    protected override DatePickerDialog CreateDatePickerDialog(int year, int month, int day) {
        // Besides copying the picked date, the listener clears the element's IsFocused flag
        // through the renderer, so the element no longer reports focus.
        pickerDialog = new DatePickerDialog(this.Context, (o, e) => {

            datePicker.Date = e.Date;
            ((IElementController)datePicker).SetValueFromRenderer(Microsoft.Maui.Controls.VisualElement.IsFocusedPropertyKey, false);
        }, year, month, day);
        // Casting the button types to int gives Android's dialog button slots, one handler per
        // slot.
        pickerDialog.SetButton((int)DialogButtonType.Positive, "OK", OnDone);
        pickerDialog.SetButton((int)DialogButtonType.Neutral, "Today", OnSetToday);
        pickerDialog.SetButton((int)DialogButtonType.Negative, "Cancel", OnCancel);
        return this.pickerDialog;
    }

    private void OnSetToday(object sender, DialogClickEventArgs e) {
        // Only the element's date changes to today; the dialog's own spinner is not updated.
        datePicker.Date = DateTime.Today;
    }

    private void OnCancel(object sender, DialogClickEventArgs e) {
        datePicker.Unfocus();
    }

    private void OnDone(object sender, DialogClickEventArgs e) {
        // The date is read from the dialog's own DatePicker, so whatever the user last scrolled to
        // is committed before focus is dropped.
        datePicker.Date = ((DatePickerDialog)sender).DatePicker.DateTime;
        datePicker.Unfocus();
    }
}
