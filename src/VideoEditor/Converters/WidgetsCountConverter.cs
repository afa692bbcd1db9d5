/*
 * One-way WPF converter that shows a count of zero as empty text and formats any other count;
 * ConvertBack is not supported.
 */
using System;
using System.Windows.Data;


namespace VideoEditor.Converters
{
    public sealed class WidgetsCountConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs an int, so a null value or any other type throws here.
            var count = (int)value;

            if (count == 0)
            {
                return string.Empty;
            }

            return string.Format(ReservedStatics.blo("\u000b<:<"), count);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
