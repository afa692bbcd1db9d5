/*
 * Shows a Point's X scaled by 100 for editing and rebuilds a Point from typed text; Convert must
 * run first, because ConvertBack reuses the Y of the point Convert stored.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VideoEditor.Converters
{
    public sealed class PointXConverter : IValueConverter
    {
        private Point _point;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            _point = (Point)value;
            return _point.X * 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double x;
            if (!Double.TryParse((string)value, NumberStyles.Float, culture, out x))
                return null;

            // Undoes the scaling, so the text "40" gives an X of 0.4.
            _point.X = x * 0.01;
            return _point;
        }
    }
}
