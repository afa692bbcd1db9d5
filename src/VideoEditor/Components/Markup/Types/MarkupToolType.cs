/*
 * Enumerates markup tool kinds with implicit values 0 to 4; None comes first, so a
 * default-initialized field of this type means no tool.
 */
using System;
using System.Drawing;
using VideoEditor.Components.Markup.Drawing;
using VideoEditor.Model;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Components.Markup.Types
{
    /// <summary>
    ///     Тип инструмента разметки
    /// </summary>
    [Serializable]
    public enum MarkupToolType
    {
        None,
        Rectangle,
        Polygon,
        Normal,
        Selection
    }
}
