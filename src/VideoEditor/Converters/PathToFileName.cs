/*
 * Shows a Uri as the final segment of its local path; any other value gives an empty string.
 */
using System;

namespace VideoEditor.Converters
{
	public sealed class PathToFileName : ValueConverterBase<object, string>
	{
		protected override string Convert(object value)
		{
			var uri = value as System.Uri;
			if (uri != null)
			{
				// With no separator, the index is -1, so the whole path is returned.
				return uri.LocalPath.Substring(uri.LocalPath.LastIndexOfAny(new[] { '/', '\\' }) + 1);
			}
			return string.Empty;
		}


		protected override object ConvertBack(string value)
		{
			throw new System.NotImplementedException();
		}
	}
}
