/*
 * Shows a frame number as plain text for one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VideoEditor.Converters
{
    public sealed class CurrentFrameToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed int, or the cast throws.
            int frameNumber = (int)value;

            return string.Format("{0}", frameNumber);
        }

        /// <summary>
        /// Throws on every call, so the converter cannot be used for two-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
