using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VideoEditor.Components.MarkupTimelineObject
{
    /// <summary>
    /// Frames times the timeline's frame width: as a width, or as a left margin when a Thickness
    /// is asked for. The values are the frames and the frame width.
    /// </summary>
    public sealed class FramesToPixelsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is int) || !(values[1] is double))
                return DependencyProperty.UnsetValue;
            var pixels = (int)values[0] * (double)values[1];
            if (targetType == typeof(Thickness))
                return new Thickness(pixels, 0, 0, 0);
            return pixels;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
