/*
 * Captures a signature on a graphics view whose drawable is a SigningPad: a touch starts a path,
 * each drag extends it and redraws, and public methods clear the pad or copy it onto another
 * canvas.
 */
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Views.Controls
{
    public partial class CT_DocSignature : ContentView
    {
        public CT_DocSignature()
        {
            InitializeComponent();


        }

        private void MyGraphView_StartInteraction(object sender, TouchEventArgs e)
        {
            var touchY = e.Touches[0].Y;
            // Touches with Y outside 0 to 400 are dropped, so a touch at Y 420 starts no path.
            if (touchY < 0 || touchY > 400) return;

            var signingPad = MyGraphView.Drawable as SigningPad;
            signingPad.NewPath(e.Touches[0]);
        }

        private void MyGraphView_DragInteraction(object sender, TouchEventArgs e)
        {

            var touchY = e.Touches[0].Y;
            if (touchY < 0 || touchY > 400) return;


            var signingPad = MyGraphView.Drawable as SigningPad;
            signingPad.DrawCurrentPath(e.Touches[0]);

            // Redraws so the extended stroke shows while dragging.
            MyGraphView.Invalidate();
        }

        public void ClearCanvas()
        {
            var signingPad = MyGraphView.Drawable as SigningPad;
            signingPad.ClearPaths();
            MyGraphView.Invalidate();
        }

        public void CopySignature(ICanvas canvas)
        {
            SigningPad signingPad = MyGraphView.Drawable as SigningPad;
            signingPad.CopySignature(canvas);
        }
    }
}
