/*
 * Draws an accent half-disc above a rectangle, only when PaintAccent is set.
 */
using Microsoft.Maui.Graphics;


namespace CylaLia.Client.Net.Views.Controls
{
    public class HighlightedButtonBackground : IDrawable
    {
        public bool PaintAccent = false;

        public void Draw(ICanvas canvas, RectF dirtyRect)
        {

            if (PaintAccent == false)
            {
                return;
            }

            Color color = (Color)Application.Current!.Resources["MainAccentLightBackground"];

            float height = dirtyRect.Height;
            float width = dirtyRect.Width;

            canvas.FillColor = color;
            // The ellipse box spans y -25 to 75, so the half-arc's flat edge meets the rectangle
            // at y 25.
            canvas.FillArc(0,-25, width, 100, 0, 180, false);
            canvas.FillRectangle(0, 25, width, height);
        }
    }
}
