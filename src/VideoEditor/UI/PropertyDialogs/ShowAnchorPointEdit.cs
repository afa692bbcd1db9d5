/*
 * Turns the popup type into the visibility of the anchor point editor: Visible for Dialog and
 * Thought, and Collapsed for every other value.
 */
using System;
using System.Windows;
using System.Windows.Data;
using VideoEditor.Converters;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// Конвертирует значение перечисления <see cref="ActiveContentPopupType"/>
    /// в видимость редактора точки привязки
    /// </summary>
    [ValueConversion(typeof(ActiveContentPopupType), typeof(System.Windows.Visibility))]
    public sealed class ShowAnchorPointEdit : ValueConverterBase<ActiveContentPopupType, System.Windows.Visibility>
    {
        protected override System.Windows.Visibility Convert(ActiveContentPopupType value)
        {
            switch (value)
            {
                case ActiveContentPopupType.Dialog:
                case ActiveContentPopupType.Thought:
                    return Visibility.Visible;
                // Default and Transparent are listed apart from the fallback below, yet they give
                // the same Collapsed result.
                case ActiveContentPopupType.Default:
                case ActiveContentPopupType.Transparent:
                    return Visibility.Collapsed;
            }

            // Any value that no case names, such as an integer cast to the enum, also collapses
            // the editor.
            return Visibility.Collapsed;
        }

        protected override ActiveContentPopupType ConvertBack(System.Windows.Visibility value)
        {           
            return ActiveContentPopupType.Default;
        }
    }
}
