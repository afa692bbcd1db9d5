/*
 * Shows a Point's Y scaled by 100 for editing and rebuilds a Point from typed text; Convert must
 * run first, because ConvertBack reuses the X of the point Convert stored.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VideoEditor.Converters
{
    public sealed class PointYConverter : IValueConverter
    {
        private Point _point;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            _point = (Point)value;
            return _point.Y * 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double y;
            if (!Double.TryParse((string)value, NumberStyles.Float, culture, out y))
                return null;

            // Undoes the scaling, so the text "25" gives a Y of 0.25.
            _point.Y = y * 0.01;
            return _point;
        }
    }
}
