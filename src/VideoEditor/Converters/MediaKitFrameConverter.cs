using System;
using System.Globalization;
using System.Windows.Data;
using WPFMediaKit.DirectShow.Controls;

namespace VideoEditor.Converters
{
    /// <summary>
    /// Converter for converting video element frame to Media kit frame and vice versa.
    /// </summary> 
    public class MediaKitFrameConverter : IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MediaKitFrameConverter"/> class with given duration.
        /// </summary>
        public MediaKitFrameConverter(ulong duration)
        {
            _duration = duration;
        }

        private readonly ulong _duration;

        /// <summary>
        /// Converts Media kit frame to video element frame.
        /// </summary>
        /// <param name="value">Media kit frame.</param>
        /// <param name="targetType">Target type of conversion.</param>
        /// <param name="parameter">Usually WPF media kit class; if parameter is null function returns 0.</param>
        /// <param name="culture"></param>
        /// <returns>video element frame.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
                return 0;
            // Value is assumed to be a boxed uint, and the parameter a MediaUriElement; other
            // types throw.
            var frame = (uint)value;
            var mediaElement = (MediaUriElement)parameter;
            // Example: frame 50 with media duration 2000 and _duration 100 gives 1000; the cast
            // truncates the result.
            return (long)((double)frame * mediaElement.MediaDuration / _duration);
        }

        /// <summary>
        /// Converts value back to source (i.e. converts video element frame back to Media kit frame).
        /// </summary>
        /// <param name="value">video element frame.</param>
        /// <param name="targetType">Type of Media kit frame.</param>
        /// <param name="parameter">Media kit class</param>
        /// <param name="culture"></param>
        /// <returns>Media kit frame.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
                return 0;
            var videoElementFrame = (long)value;
            var mediaElement = (MediaUriElement)parameter;
            // Inverse of Convert, rounded to the nearest frame; a MediaDuration of zero gives
            // infinity or NaN before the cast.
            return (uint)Math.Round((double)_duration * videoElementFrame / mediaElement.MediaDuration);
        }
    }
}
