/*
 * Parses a comma-separated left,top,width,height string of integers into a MAUI Rect, scaled by
 * the width and height factors.
 */
using System;

namespace CylaLia.Client.Net.Tools
{
	public class RectangleTools
	{

		public static Microsoft.Maui.Graphics.Rect GetRectangle (string bounds, double widthFactor, double heightFactor)
		{

			if (string.IsNullOrEmpty(bounds))
				throw new ArgumentException("Bounds parameter cannot be null or empty.");
			string[] strCoords = bounds.Split(',');
			if (strCoords.Length != 4)
				throw new ArgumentException("Incorrect bounds value. Must be 4 integers, separated by comma");
			int left = (int)(int.Parse(strCoords[0]) * widthFactor);
			int top = (int)(int.Parse(strCoords[1]) * heightFactor);
			if (left < 0)
				left = 0;
			if (top < 0)
				top = 0;
			int width = int.Parse(strCoords[2]);
			// Only positive sizes are scaled and the casts truncate, so "5,-3,-1,10" with factors
			// 2 and 1.5 gives (10,0,-1,15): top clamps to 0 and width stays -1.
			if (width > 0)
				width = (int)(width * widthFactor);
			int height = int.Parse(strCoords[3]);
			if (height > 0)
				height = (int)(height * heightFactor);
			return new Microsoft.Maui.Graphics.Rect(left, top, width, height);
		}
	}
}
