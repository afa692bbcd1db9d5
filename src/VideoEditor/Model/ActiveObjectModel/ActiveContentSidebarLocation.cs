/*
 * Four sidebar positions with Right first, so Right (0) is the default value.
 */
using System.Windows;

namespace VideoEditor.Model.ActiveObjectModel
{
    public enum ActiveContentSidebarLocation
    {
        Right,
        Left,
        Top,
        Bottom
    }
}
