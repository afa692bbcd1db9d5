using System;

namespace VideoEditor.Components.Markup.AutoTracking
{
	public sealed partial class Detector
	{
		#region InitializeObject()
		/// <summary>
		/// The templates MatchObject looks for: the object's first image at every pyramid scale
		/// from MinTemplateSize up to what still fits into the frame.
		/// </summary>
		private void InitializeObject()
		{
			_data.Templates = _data.ObjectImage0.GetTemplates(_data.MinTemplateSize,
				Math.Min(_data.Frame1.Width, _data.Frame1.Height));
		}
		#endregion // InitializeObject()
	}
}
