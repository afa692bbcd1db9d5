/*
 * One-way WPF converter that formats a Point's coordinates, each multiplied by 100, into text. A
 * null, unset or NaN point gives empty text, and converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace VideoEditor.Converters
{
    public sealed class PointToPositionStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return string.Empty;
            }

            // The cast throws if the binding supplies a non-null value that is not a Point.
            var point = (Point)value;

            if (Double.IsNaN(point.X) || Double.IsNaN(point.Y))
            {
                return string.Empty;
            }

            // Both coordinates are multiplied by 100 before formatting, so (0.25, 0.5) is
            // formatted as 25 and 50.
            return string.Format(ReservedStatics.blo("\u000b\u001f\u0005<\u0016:a\u0005\u0010\u001f\u0005/\u0016:a"), point.X * 100, point.Y * 100);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
