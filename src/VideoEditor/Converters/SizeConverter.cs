namespace VideoEditor.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Size width value converter.
    /// </summary>
    public sealed class SizeWidthConverter : IValueConverter
    {
        /// <summary>
        /// Holds the size last passed to Convert, so ConvertBack can change only the width and keep
        /// the height the binding sent earlier.
        /// </summary>
        private Size _size;

        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a size value to a double value.
        /// </summary>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stores the whole size here, since ConvertBack has no source value of its own to
            // start from.
            _size = (Size) value;

            // Shows the fraction as a percentage, for example a width of 0.25 is shown as 25.
            return _size.Width*100;
        }

        /// <summary>
        /// Converts a value double to a Size value.
        /// </summary>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double res;
            // Parses with the binding's culture, so the decimal separator follows the user's
            // settings; a non-string value throws at the cast.
            var parced = double.TryParse((string) value, NumberStyles.Float, culture, out res);

            // Text that does not parse as a number returns null instead of a size.
            if (!parced)
                return null;

            // Turns the percentage back into a fraction, for example 25 becomes 0.25; the height
            // stays as it was at the last Convert.
            _size.Width = res*0.01; 
            
            return _size;
        }

        #endregion
    }

    /// <summary>
    /// Size height value converter.
    /// </summary>
    public sealed class SizeHeightConverter : IValueConverter
    {
        /// <summary>
        /// Holds the size last passed to Convert, so ConvertBack can change only the height and
        /// keep the width.
        /// </summary>
        private Size _size;

        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a size value to a double value.
        /// </summary>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            _size = (Size) value;

            // Shows the fraction as a percentage, for example a height of 0.5 is shown as 50.
            return _size.Height*100;
        }

        /// <summary>
        /// Converts a value double to a Size value.
        /// </summary>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double res;
            var parced = double.TryParse((string) value, NumberStyles.Float, culture, out res);

            if (!parced)
                return null;

            // Turns the percentage back into a fraction, for example 50 becomes 0.5; the width
            // stays as it was at the last Convert.
            _size.Height = res*0.01;

            return _size;
        }

        #endregion
    }

}
