/*
 * Picks a style for an active object entry by its type from four styles set as properties,
 * returning null in the designer or for any other type.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.UI.Service
{
	public sealed class ActiveObjectImageSelector : StyleSelector
	{
		public Style Popup { get; set; }
		public Style Sidebar { get; set; }
		public Style Picture { get; set; }
		public Style Link { get; set; }

		public override Style SelectStyle(object item, DependencyObject container)
		{
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
				return null;

			// Items are cast directly, so any item that is not an ActiveObjectEntityUI throws an
			// InvalidCastException.
			var entity = (ActiveObjectEntityUI) item;

			switch (entity.Type)
			{
				case ActiveObjectType.Image:
					return Picture;
				case ActiveObjectType.Popup:
					return Popup;
				case ActiveObjectType.Sidebar:
					return Sidebar;
				case ActiveObjectType.Link:
					return Link;
				default:
					return null;
			}
		}
	}
}
