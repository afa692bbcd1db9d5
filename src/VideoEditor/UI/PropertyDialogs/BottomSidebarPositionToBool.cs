/*
 * Maps the sidebar location to a bool that is true only for Bottom, for a binding that shows
 * whether the sidebar sits at the bottom, and maps the bool back to a location.
 */
using System;
using System.Windows.Data;
using VideoEditor.Converters;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// Конвертирует значение перечисления <see cref="ActiveContentSidebarLocation"/>
    /// в признак расположения боковой панели снизу
    /// </summary>
    [ValueConversion(typeof(ActiveContentSidebarLocation), typeof(bool))]
    public sealed class BottomSidebarPositionToBool : ValueConverterBase<ActiveContentSidebarLocation, bool>
    {
        protected override bool Convert(ActiveContentSidebarLocation value)
        {
            switch (value)
            {
                case ActiveContentSidebarLocation.Bottom:
                    return true;
                default:
                    // Top, Right and any other value give false, so a bound control is off for
                    // them.
                    return false;
            }
        }

        protected override ActiveContentSidebarLocation ConvertBack(bool value)
        {
            if (value)
                return ActiveContentSidebarLocation.Bottom;

            // A false value always yields Right, whatever the location was before.
            return ActiveContentSidebarLocation.Right;
        }
    }
}
