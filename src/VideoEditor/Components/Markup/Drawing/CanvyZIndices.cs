/*
 * Values rise 0, 1, 2 from Background through Figure to Point, so later members compare greater.
 */
namespace VideoEditor.Components.Markup.Drawing
{
    public enum CanvyZIndices
    {
        Background,
        Figure,
        Point
    }
}
