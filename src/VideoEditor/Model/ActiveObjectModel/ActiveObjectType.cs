/*
 * Bit flags that can be OR-combined, e.g. Popup | Link is 10; None is 16, not zero.
 */
using System;

namespace VideoEditor.Model.ActiveObjectModel
{
    [Flags]
    public enum ActiveObjectType
    {
        Sidebar = 1,
        Popup = 2,
        Image = 4,
        Link = 8,
        None = 16
    }
}
