/*
 * Two active object kinds, OnTime (0) and HotSpot (1), matching ActiveObjectKind member for member
 * and value for value.
 */
using VideoEditor.Components.Markup.Drawing;
using VideoEditor.Model;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Components.Markup.Types
{
    /// <summary>
    ///     Тип активного объекта
    /// </summary>
    public enum MarkupType
    {
        OnTime,
        HotSpot
    }
}
