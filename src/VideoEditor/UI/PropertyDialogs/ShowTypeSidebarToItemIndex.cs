/*
 * Maps how the sidebar is opened to a combo box index and back, with Click at 0 and Hover at 1,
 * matching the order of the list's items.
 */
using System;
using System.Windows.Data;
using VideoEditor.Converters;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// Конвертирует значение индекса из выпадающего списка в значение перечисления
    /// <see cref="ActiveContentEnableBehavior"/>
    /// </summary>
    [ValueConversion(typeof(ActiveContentEnableBehavior), typeof(int))]
    public sealed class ShowTypeSidebarToItemIndex : ValueConverterBase<ActiveContentEnableBehavior, int>
    {
        protected override int Convert(ActiveContentEnableBehavior value)
        {
            switch (value)
            {
                case ActiveContentEnableBehavior.Click:
                    return 0;
                case ActiveContentEnableBehavior.Hover:
                    return 1;
            }

            // Any other behavior value shows as index 0, the Click item.
            return 0;
        }

        protected override ActiveContentEnableBehavior ConvertBack(int value)
        {
            switch (value)
            {
                case 0:
                    return ActiveContentEnableBehavior.Click;
                case 1:
                    return ActiveContentEnableBehavior.Hover;
            }

            // An index outside 0 and 1, such as -1, becomes Hover, so the two directions fall back
            // to different values.
            return ActiveContentEnableBehavior.Hover;
        }
    }
}
