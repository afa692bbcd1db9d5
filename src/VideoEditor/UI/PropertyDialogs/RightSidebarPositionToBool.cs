/*
 * Maps the sidebar location to a bool that is true only for Right, for a binding that shows
 * whether the sidebar sits on the right side, and maps the bool back to a location.
 */
using System;
using System.Windows.Data;
using VideoEditor.Converters;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// Конвертирует значение перечисления <see cref="ActiveContentSidebarLocation"/>
    /// в признак расположения боковой панели справа
    /// </summary>
    [ValueConversion(typeof(ActiveContentSidebarLocation), typeof(bool))]
    public sealed class RightSidebarPositionToBool : ValueConverterBase<ActiveContentSidebarLocation, bool>
    {
        protected override bool Convert(ActiveContentSidebarLocation value)
        {
            switch (value)
            {
                case ActiveContentSidebarLocation.Right:
                    return true;
                default:
                    // Bottom, Top and any other value give false, so a bound control is off for
                    // them.
                    return false;
            }
        }

        protected override ActiveContentSidebarLocation ConvertBack(bool value)
        {
            if (value)
                return ActiveContentSidebarLocation.Right;
            return ActiveContentSidebarLocation.Right;
        }
    }
}
