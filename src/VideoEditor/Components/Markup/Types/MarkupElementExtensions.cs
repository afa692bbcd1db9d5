/*
 * Adds pixel points to a markup element as fractions of the given size, so (50, 20) in a 100×40
 * area becomes (0.5, 0.5).
 */
using System.Linq;
using System.Windows;

namespace VideoEditor.Components.Markup.Types
{
    public static class MarkupElementExtensions
    {
        public static void AddPoints(this MarkupElement markupElement, Point[] points, Size size)
        {
            markupElement.AddPoints(points.Select(p => new Point(p.X / size.Width, p.Y / size.Height)).ToArray());
        }
    }
}
