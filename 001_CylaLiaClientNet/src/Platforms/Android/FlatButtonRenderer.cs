/*
 * Button renderer for Android whose drawing defers entirely to the base renderer, adding nothing
 * of its own.
 */
using Android.Content;
using Android.Graphics;
using Microsoft.Maui.Controls.Compatibility.Platform.Android.AppCompat;

namespace CylaLia.Client.Net.Platforms.Android;

public class FlatButtonRenderer : ButtonRenderer {

    public FlatButtonRenderer(Context context) : base(context) {

    }

    protected override void OnDraw(Canvas canvas) {
        base.OnDraw(canvas);
    }
}
