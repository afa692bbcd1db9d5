/*
 * Computes the axis-aligned box around the points from their smallest and largest X and Y; an
 * empty array makes Min throw.
 */
using System.Linq;
using System.Windows;

public static class PointArrayExtensions
{
	public static Rect BoundingRectangle(this Point[] points)
	{
		var minX = points.Min(a => a.X);
		var minY = points.Min(a => a.Y);
		var maxX = points.Max(a => a.X);
		var maxY = points.Max(a => a.Y);
		var width = maxX - minX;
		var height = maxY - minY;

		return new Rect(minX, minY, width, height);
	}
}
