/*
 * Names four sides, Left, Top, Right and Bottom, with implicit values 0 to 3 in declaration order.
 */
using System.Windows.Media;

namespace VideoEditor.Components.Markup.Drawing
{
    public enum CanvyLayout
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
