using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.UI.Service
{
	/// <summary>
	/// An active object as a list shows it; its type picks the item's style.
	/// </summary>
	public sealed class ActiveObjectEntityUI
	{
		public ActiveObjectType Type { get; set; }
	}
}
