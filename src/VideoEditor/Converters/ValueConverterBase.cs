using System;
using System.Globalization;
using System.Windows.Data;

namespace VideoEditor.Converters
{
    /// <summary>
    /// Base of the typed value converters: subclasses convert a TSource to a TTarget and back.
    /// </summary>
    public abstract class ValueConverterBase<TSource, TTarget> : IValueConverter
    {
        protected abstract TTarget Convert(TSource value);

        protected abstract TSource ConvertBack(TTarget value);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((TSource)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBack((TTarget)value);
        }
    }
}
