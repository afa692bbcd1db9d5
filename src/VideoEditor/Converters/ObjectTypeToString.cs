/*
 * Turns an active object into the localized name shown for it: a hotspot name for every non-OnTime
 * object, or a name by content type for OnTime ones; converting back is not supported.
 */
using System;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Converters
{
	public sealed class ObjectTypeToString : ValueConverterBase<ActiveObject, string>
	{
		protected override string Convert(ActiveObject obj)
		{
			string res = string.Empty;

			// An OnTime object whose content type has no case here yields an empty string.
			if (obj.Kind == ActiveObjectKind.OnTime)
				switch (obj.ContentType)
				{
					case ActiveObjectType.Image:
						res = Resources.LocalizedStrings.ObjectNameImage;
						break;
					case ActiveObjectType.Link:
						res = Resources.LocalizedStrings.ObjectNameLink;
						break;
					case ActiveObjectType.Popup:
						res = Resources.LocalizedStrings.ObjectNamePopup;
						break;
					case ActiveObjectType.Sidebar:
						res = Resources.LocalizedStrings.ObjectNameSidebar;
						break;
				}
			else
				res = Resources.LocalizedStrings.ObjectNameHotspot;
			return res;
		}

		protected override ActiveObject ConvertBack(string value)
		{
			throw new NotSupportedException();
		}
	}
}
