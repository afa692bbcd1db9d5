/*
 * Binds a number to Visibility, showing the element for positive values; the parameter string
 * "true" inverts the result in both directions.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace VideoEditor.Converters {
	/// <summary>
	/// конвертер чило в видимость
	/// </summary>
	public sealed class IntegerToVisibilityConverter : IValueConverter {
		/// <summary>
		/// конвертация
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Null gives false. For example, 3 gives Visible and 0 gives Collapsed.
			bool visible = (int?)value > 0;

			// A parameter that is not a string, or not "true"/"false", throws.
			if (parameter != null && !string.IsNullOrEmpty((string)parameter) && bool.Parse((string)parameter)) {
				visible = !visible;
			}

			return visible ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// обратная конвертация
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Both Hidden and Collapsed count as not visible.
			bool visible = ((Visibility)value) == Visibility.Visible;

			if (parameter != null && !string.IsNullOrEmpty((string)parameter) && bool.Parse((string)parameter)) {
				visible = !visible;
			}

			// With the inversion, Visible becomes 0.
			return visible ? 1 : 0;
		}
	}
}
