/*
 * Maps the popup type to a combo box index and back, with Default, Dialog and Thought at 0, 1 and
 * 2, so that order must match the order of the list's items.
 */
using System;
using System.Windows.Data;
using VideoEditor.Converters;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// Конвертирует значение индекса из выпадающего списка в значение перечисления
    /// <see cref="ActiveContentPopupType"/>
    /// </summary>
    [ValueConversion(typeof(ActiveContentPopupType), typeof(int))]
    public sealed class ShowTypeBorderPopupToItemIndex : ValueConverterBase<ActiveContentPopupType, int>
    {
        protected override int Convert(ActiveContentPopupType value)
        {
            switch (value)
            {
                case ActiveContentPopupType.Default:
                    return 0;
                case ActiveContentPopupType.Dialog:
                    return 1;
                case ActiveContentPopupType.Thought:
                    return 2;
            }

            // Transparent has no item in the list, so it shows as index 0, and saving it back
            // gives Default.
            return 0;
        }

        protected override ActiveContentPopupType ConvertBack(int value)
        {
            switch (value)
            {
                case 0:
                    return ActiveContentPopupType.Default;
                case 1:
                    return ActiveContentPopupType.Dialog;
                case 2:
                    return ActiveContentPopupType.Thought;
            }

            // An index outside 0 to 2, such as -1 when nothing is selected, becomes Default.
            return ActiveContentPopupType.Default;
        }
    }
}
