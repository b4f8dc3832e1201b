/*
 * Builds the date picker dialog with a fixed theme resource id, and copies the picked date to the
 * virtual view only while one is attached.
 */
using Android.App;
using Microsoft.Maui.Handlers;

namespace CylaLia.Client.Net.Platforms.Android.Handlers;
internal class CustomDatePickerHandler:DatePickerHandler
{
    protected override DatePickerDialog CreateDatePickerDialog(int year, int month, int day)
    {
        return new DatePickerDialog(Context!,16973939, (o, e) =>
        {
            if (VirtualView is not null)
                VirtualView.Date = e.Date;

        }, year, month, day);
    }
}
