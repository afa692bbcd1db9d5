using System.Windows;

namespace VideoEditor.Converters
{
	/// <summary>
	/// Hides what shows a text while the text is empty.
	/// </summary>
	public sealed class EmptyStringToVisibilityConverter : ValueConverterBase<string, Visibility>
	{
		protected override Visibility Convert(string value)
		{
			return string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
		}

		protected override string ConvertBack(Visibility value)
		{
			throw new System.NotImplementedException();
		}
	}
}
