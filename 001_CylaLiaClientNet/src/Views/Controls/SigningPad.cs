using Microsoft.Maui.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Client.Net.Views.Controls
{
    public class SigningPad : IDrawable
    {
        private List<PathF> pathsList;

        public SigningPad()
        {
            pathsList = new List<PathF>();

        }

        /// <summary>
        /// Called when user starts making a new depiction of his/her signature
        /// based on where he/she start touching the screen
        /// </summary>
        public void NewPath(PointF startingPoint)
        {
            var path = new PathF();
            path.MoveTo(startingPoint);
            pathsList.Add(path);
        }

        /// <summary>
        /// draw the move the user does when touching the screen
        /// and pressing the finger down
        /// </summary>
        public void DrawCurrentPath(PointF drawingPoint)
        {
            // Moves before any NewPath have no stroke to extend; LastOrDefault then yields null
            // and the point is ignored rather than throwing.
            var path = pathsList.LastOrDefault();
            path?.LineTo(drawingPoint);
        }
        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            DrawSignature(canvas);
        }

        private void DrawSignature(ICanvas canvas)
        {
            // Stroke colour and width are set before the paths are drawn, so every stroke uses
            // black at width 4 whatever state the target canvas had.
            canvas.StrokeColor = Colors.Black;
            canvas.StrokeSize = 4;

            foreach (var path in pathsList)
            {
                canvas.DrawPath(path);
            }
        }

        /// <summary>
        /// Draws the same strokes as Draw, onto any canvas the caller supplies.
        /// </summary>
        public void CopySignature(ICanvas canvas)
        {
            DrawSignature(canvas);
        }

        /// <summary>
        /// Drops every stroke; later moves are ignored until NewPath starts another.
        /// </summary>
        internal void ClearPaths()
        {
            pathsList.Clear();
        }
    }
}
