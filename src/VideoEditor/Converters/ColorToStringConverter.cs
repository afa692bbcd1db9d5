using System.Windows.Media;

namespace VideoEditor.Converters
{
	/// <summary>
	/// Shows a colour as its #AARRGGBB text and reads such text (or a colour name) back.
	/// </summary>
	public sealed class ColorToStringConverter : ValueConverterBase<Color, string>
	{
		protected override string Convert(Color value)
		{
			return value.ToString();
		}

		protected override Color ConvertBack(string value)
		{
			return (Color)ColorConverter.ConvertFromString(value);
		}
	}
}
