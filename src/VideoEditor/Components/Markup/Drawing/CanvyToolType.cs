/*
 * Lists three tool choices, Selection, Rect and Poly, with implicit values 0, 1 and 2.
 */
namespace VideoEditor.Components.Markup.Drawing
{
    public enum CanvyToolType
    {
        Selection,
        Rect,
        Poly
    }
}
