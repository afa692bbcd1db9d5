/*
 * Stores timed markup sections and returns the topmost one whose rectangle contains a given point.
 */
using System;

using System.Linq;
using System.Windows;


namespace VideoEditor.Components.Markup.Types
{
    public sealed class OnTimeMap
    {
        public MarkupSectionOnTime[] Elements{get;set;}

        public MarkupSectionOnTime HitTest(Point point)
        {
            // The highest ZIndex wins; because OrderBy is stable, a tie goes to the element that
            // comes later in the array.
            var elements = Elements.Where(p => p.OnTimeElement.Rectangle.Contains(point)).OrderBy(p => p.OnTimeElement.ZIndex).ToArray();
            // If no section contains the point, the method returns null.
            if (elements.Length == 0)
                return null;
            return elements[elements.Length - 1];
        }
    }
}
