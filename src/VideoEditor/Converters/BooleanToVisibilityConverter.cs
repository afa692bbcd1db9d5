/*
 * Maps a bool to Visible or Collapsed and back for WPF bindings. A string parameter that parses as
 * true reverses the result in both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VideoEditor.Converters
{
    public sealed class BooleanToVisibilityConverter: IValueConverter
    {
        #region Interface Implementations 

        #region IValueConverter 

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives false and so Collapsed; a boxed value that is not a bool makes the
            // unboxing cast throw.
            var booleanValue = ((bool?) value) ?? false;
            // The parameter must be text bool.Parse accepts, such as "True" or "false"; other text
            // throws FormatException, while null or empty means no reversal.
            if (parameter != null && !String.IsNullOrEmpty((string) parameter) && bool.Parse((string) parameter))
            {
                booleanValue = !booleanValue;
            }
            return booleanValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false.
            var visibilityValue = Visibility.Visible == (Visibility) value ;
            if (parameter != null && !String.IsNullOrEmpty((string) parameter) && bool.Parse((string) parameter))
            {
                visibilityValue = !visibilityValue;
            }
            return visibilityValue;
        }

        #endregion 

        #endregion Interface Implementations 
    }
}
