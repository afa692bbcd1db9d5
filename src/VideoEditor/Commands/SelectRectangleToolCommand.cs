/*
 * Toggles the markup tool between Rectangle and Normal.
 */
using VideoEditor.Components.Markup.Types;

namespace VideoEditor.Commands {
	/// <summary>
	/// Тогл кнопку для выделения инструментом rectangle
	/// </summary>
    public sealed class SelectRectangleToolCommand : EditorCommand<MainWindowModel> {

		public SelectRectangleToolCommand(MainWindowModel model) : base(model) { }

		public override void Execute(object parameter)
		{
			// Any tool other than Rectangle, not just Normal, switches to Rectangle.
			Model.MarkupControlViewModel.MarkupToolType = Model.MarkupControlViewModel.MarkupToolType ==
			                                              MarkupToolType.Rectangle
				                                              ? MarkupToolType.Normal
				                                              : MarkupToolType.Rectangle;
    	}
    }
}
